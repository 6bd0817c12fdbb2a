// Scene `ui`: UITest's dialogue pushed with I (root shown, focus taken), popped with I again and by the Back action; with another dialogue in focus, I and Back do nothing.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public static class UIScene
{
    public const string Name = "ui";
    /// <summary>
    /// The field is static so that Show can tell Menu's focus from UITest's. Until Run sets it, it
    /// is null, and any focus prints as UITest.
    /// </summary>
    public static GameObjectUIDialogue menu;

    public static void Run(string[] args)
    {
        var t = Load();
        Show(t, "start");
        Key(t, "I pressed");
        Key(t, "I pressed again");
        Key(t, "I pressed");
        EngineHost.PerformAction(t.InputBack.action);
        Show(t, "Back performed");
        Key(t, "I pressed");
        menu = new GameObjectUIDialogue(new GameObject("Menu"), null);
        menu.Push();
        Show(t, "Menu pushed over it");
        Key(t, "I pressed");
        EngineHost.PerformAction(t.InputBack.action);
        Show(t, "Back performed");
    }

    public static UITest Load()
    {
        EngineHost.Reset();
        UITest t = null;
        EngineHost.RegisterScene(Name, 0, () =>
        {
            new GameObject("EventSystem").AddComponent<EventSystem>();
            t = new GameObject("UITest").AddComponent<UITest>();
            t.TestRoot = new GameObject("TestRoot");
            t.TestButton = new GameObject("TestButton");
            t.TestButton.transform.SetParent(t.TestRoot.transform);
            // An empty action reference is enough here, since Run fires its action through
            // EngineHost.PerformAction.
            t.InputBack = ScriptableObject.CreateInstance<UnityEngine.InputSystem.InputActionReference>();
        });
        EngineHost.LoadScene(Name);
        // A frame runs before returning, so the first Show sees the scene after its first update.
        EngineHost.RunFrame();
        return t;
    }

    public static void Key(UITest t, string what)
    {
        EngineHost.PressKey(KeyCode.I);
        EngineHost.RunFrame();
        Show(t, what);
    }

    public static void Show(UITest t, string what)
    {
        var focus = UIDialogueStack.GetCurrentUIFocus();
        Console.WriteLine($"-- {what}: root {(t.TestRoot.activeSelf ? "shown" : "hidden")}, focus {(focus == null ? "none" : focus == menu ? "Menu" : "UITest")}, selected {EventSystem.current.currentSelectedGameObject?.name ?? "none"}");
    }
}
