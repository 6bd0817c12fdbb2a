/*
 * Each frame, shows the quit panel with the current quit phase while SimUtil reports quitting, and
 * hides it otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestQuittingUI : MonoBehaviour
{
    public GameObject quitContainer;
    public Text quitText;

    // Update is called once per frame
    void Update()
    {
        if (SimUtil.isQuitting) {
            quitContainer.SetActive(true);
            quitText.text = SimUtil.quitPhase.ToString();
        }
        else {
            quitContainer.SetActive(false);
        }
    }
}
