// Stand-in for TextMeshPro's TMP_Text, TextMeshProUGUI and TMP_Dropdown (options; setting a new value
// clamps it to the options and fires onValueChanged, as TMP does).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        public string text;
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_Dropdown : MonoBehaviour
    {
        int _value;
        public List<OptionData> options = new List<OptionData>();
        public UnityEvent<int> onValueChanged = new UnityEvent<int>();

        public int value
        {
            get => _value;
            set
            {
                if (value == _value || options.Count == 0)
                    return;
                _value = Mathf.Clamp(value, 0, options.Count - 1);
                onValueChanged.Invoke(_value);
            }
        }

        public void AddOptions(List<string> names)
        {
            foreach (var n in names)
                options.Add(new OptionData(n));
        }

        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }
    }
}
