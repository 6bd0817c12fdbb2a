// Scene `quitting`: TestQuittingUI's panel stays hidden while the game runs and shows each quit phase while the game quits.
using System;
using UnityEngine;
using UnityEngine.UI;

public static class QuittingScene
{
    public const string Name = "quitting";

    /// <summary>
    /// Prints the panel once while not quitting, then sets isQuitting and prints it once for each
    /// value Enum.GetValues gives for QuitPhase, including None, and finally clears isQuitting.
    /// </summary>
    public static void Run(string[] args)
    {
        var ui = Load();
        Show(ui, "playing");
        SimUtil.isQuitting = true;
        foreach (QuitPhase phase in Enum.GetValues(typeof(QuitPhase)))
        {
            SimUtil.quitPhase = phase;
            Show(ui, "quitting");
        }
        SimUtil.isQuitting = false;
    }

    public static TestQuittingUI Load()
    {
        // The host reset and the SimUtil values set back here mean the scene starts outside any
        // quit phase, whatever an earlier Run left behind.
        EngineHost.Reset();
        SimUtil.isQuitting = false;
        SimUtil.quitPhase = QuitPhase.None;
        // ui is only assigned when LoadScene runs the registered callback, so it is still null if
        // the scene fails to load.
        TestQuittingUI ui = null;
        EngineHost.RegisterScene(Name, 0, () =>
        {
            ui = new GameObject("QuittingUI").AddComponent<TestQuittingUI>();
            ui.quitContainer = new GameObject("QuitPanel");
            ui.quitText = new GameObject("QuitText").AddComponent<Text>();
            ui.quitText.transform.SetParent(ui.quitContainer.transform);
        });
        EngineHost.LoadScene(Name);
        return ui;
    }

    public static void Show(TestQuittingUI ui, string what)
    {
        // The frame runs before the read so that TestQuittingUI sees the SimUtil values just set.
        EngineHost.RunFrame();
        Console.WriteLine($"-- {what}: panel {(ui.quitContainer.activeSelf ? "shown: " + ui.quitText.text : "hidden")}");
    }
}
