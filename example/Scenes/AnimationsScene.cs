// Scene `animations`: TestAnimationValues feeds its sliders to TestPlayerAnimations (a Spine skeleton) and the aim line; keys 1, 2, 3; the pistol set; a range of 0.
using System;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class AnimationsScene
{
    public const string Name = "animations";
    /// <summary>
    /// Kept in statics because Load creates these inside the scene callback, and Show reads them
    /// later without a reference to the player.
    /// </summary>
    public static Slider range;
    public static Button pistol;
    public static TextMeshProUGUI box;
    public static SkeletonAnimation skeleton;

    public static void Run(string[] args)
    {
        // The tester returned here exists only because LoadScene has already run the registered
        // build callback.
        var v = Load();
        Show(v, "start");
        // Setting the value goes through the Range slider's onValueChanged listener, which Load
        // wired to v.SetRange.
        range.value = 300;
        v.aimDirectionSlider.value = 90;
        Show(v, "range 300, aim 90 (the set has no aim 3 animation)");
        v.aimDirectionSlider.value = 225;
        v.moveDirectionSlider.value = 45;
        v.moveSpeedSlider.value = 1;
        Show(v, "aim 225, move 45 at speed 1");
        EngineHost.PressKey(KeyCode.Alpha1);
        EngineHost.PressKey(KeyCode.Alpha2);
        EngineHost.PressKey(KeyCode.Alpha3);
        Show(v, "keys 1, 2, 3");
        // Fires the listener Load added, which calls a.SetAnimationData(1) on the player
        // animations object.
        pistol.onClick.Invoke();
        Show(v, "pistol set");
        range.value = 0;
        Show(v, "range 0");
    }

    public static TestAnimationValues Load()
    {
        EngineHost.Reset();
        TestAnimationValues v = null;
        // The callback runs inside LoadScene, so v and the static fields stay null until
        // EngineHost.LoadScene(Name) returns.
        EngineHost.RegisterScene(Name, 0, () =>
        {
            v = new GameObject("AnimationTester").AddComponent<TestAnimationValues>();
            var a = new GameObject("Player").AddComponent<TestPlayerAnimations>();
            // The assignment also keeps the skeleton in the static field that Show reads for
            // facing.
            SceneUtil.Set(a, "_skeleton", skeleton = a.gameObject.AddComponent<SkeletonAnimation>());
            SceneUtil.Set(a, "_animationData", Set("gun"));
            SceneUtil.Set(a, "_pistolAnimationData", Set("pistol"));
            SceneUtil.Set(a, "_animationBox", box = new GameObject("AnimationBox").AddComponent<TextMeshProUGUI>());
            v.testPlayerAnimations = a;
            v.aimLineUI = new GameObject("AimLine").AddComponent<AimLineUI>();
            v.aimIndicator = new GameObject("AimIndicator").transform;
            v.moveIndicator = new GameObject("MoveIndicator").transform;
            v.aimDirectionSlider = new GameObject("Aim").AddComponent<Slider>();
            v.moveDirectionSlider = new GameObject("MoveDirection").AddComponent<Slider>();
            v.moveSpeedSlider = new GameObject("MoveSpeed").AddComponent<Slider>();
            range = new GameObject("Range").AddComponent<Slider>();
            range.onValueChanged.AddListener(v.SetRange);
            pistol = new GameObject("Pistol").AddComponent<Button>();
            pistol.onClick.AddListener(() => a.SetAnimationData(1));
        });
        EngineHost.LoadScene(Name);
        return v;
    }

    // Every animation is named prefix_field; the set has no aim animation for the third sector.
    static GunmancerAnimationSet Set(string prefix)
    {
        var s = ScriptableObject.CreateInstance<GunmancerAnimationSet>();
        // Held as object so FieldInfo.SetValue can write them; if these types are structs, the
        // boxed copies are what change, which is why they are assigned back after the loops.
        object d = s.data, aim = s.aim.data;
        // Every public field gets its own name with the prefix, e.g. a field named idle in the
        // "gun" set would hold "gun_idle".
        foreach (var f in d.GetType().GetFields())
            f.SetValue(d, prefix + "_" + f.Name);
        foreach (var f in aim.GetType().GetFields())
            f.SetValue(aim, prefix + "_" + f.Name);
        s.data = (GunmancerAnimationSet.BaseData)d;
        s.aim.data = (GunmancerAnimationSet.AimData)aim;
        // Cleared after the loops so this single aim entry is empty, which the run's "aim 90" step
        // prints against.
        s.aim.data.aimAngle3 = "";
        return s;
    }

    public static void Show(TestAnimationValues v, string what)
    {
        // The frame runs first so that the slider, key and button changes made before the call are
        // reflected in the text and aim line.
        EngineHost.RunFrame();
        var l = v.aimLineUI;
        Console.WriteLine($"-- {what}\n{box.text.TrimEnd()}");
        // A positive X scale on the skeleton is printed as facing left.
        Console.WriteLine($"facing: {(skeleton.skeleton.ScaleX > 0 ? "left" : "right")}");
        Console.WriteLine($"aim line: {(l.isShown ? "shown" : "hidden")}, angle {l.aimAngle}, length {l.length}, target {l.hasTarget}, ready {l.crosshairReady}");
    }
}
