// Scene `dialog`: TestDialogBox's three buttons open one-, two- and three-button dialogs; each dialog button is clicked in turn.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class DialogScene
{
    public const string Name = "dialog";
    /// <summary>
    /// Static so Run can read the dialog that the scene callback creates.
    /// </summary>
    public static DialogBox box;

    public static void Run(string[] args)
    {
        var buttons = Load();
        foreach (var test in buttons)
            for (int i = 0, n = 1; i < n; i++)
            {
                Console.WriteLine($"-- {test.name} clicked");
                test.onClick.Invoke();
                n = box.buttons.Count;
                Console.WriteLine($"[{box.title}] {box.message} | {string.Join(" | ", box.buttons.Select(b => b.label))}");
                // The label is printed before the click, since the click may close the dialog.
                Console.WriteLine($"clicked {box.buttons[i].label}");
                box.Click(i);
            }
    }

    public static Button[] Load()
    {
        EngineHost.Reset();
        Button[] buttons = null;
        EngineHost.RegisterScene(Name, 0, () =>
        {
            var t = new GameObject("TestDialogBox").AddComponent<TestDialogBox>();
            t.dialogBox = box = new GameObject("DialogBox").AddComponent<DialogBox>();
            // One Button per test, each bound below to the matching TestDialogBox handler.
            buttons = new[] { "Test1Button", "Test2Button", "Test3Button" }.Select(n => new GameObject(n).AddComponent<Button>()).ToArray();
            buttons[0].onClick.AddListener(t.OnTest1ButtonDialog);
            buttons[1].onClick.AddListener(t.OnTest2ButtonDialog);
            buttons[2].onClick.AddListener(t.OnTest3ButtonDialog);
        });
        EngineHost.LoadScene(Name);
        return buttons;
    }
}
