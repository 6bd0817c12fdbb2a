// Scene `determinism`: the determinism test handler, its UI and a DeterminismTestWorld; records or replays as a built player, or presses the editor buttons.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.UI;
using GGECS.Unity;
using DeterminismTest;

public static class DeterminismScene
{
    public const string Name = "determinism";
    /// <summary>
    /// Number of frames handed to the handler for each recording or replay.
    /// </summary>
    public const int Frames = 20;
    const string Usage = "usage: determinism -record | -play [-corrupt N] | BUTTON... [-path DIR]\n  -record, -play: a built player records to, or replays, "
        + "Output/build-record.txt under the persistent data path (-path DIR); -corrupt N adds 1 to record entry N (0: start world) before a replay\n"
        + "  BUTTON (editor): RecordChecksums, RecordChecksums=N (to memory), RunDeterminismTest (the file), RunDeterminismTest=N (the last record), ReloadScene";
    public static DeterminismTestHandler handler;
    public static DeterminismTestUI ui;
    /// <summary>
    /// Created in CreateAssets and handed to the handler in Build.
    /// </summary>
    static PhysicsSettingsData _physics;
    /// <summary>
    /// _record is the replay text given to the handler in Build; _last holds the latest
    /// recordResult so the next record or RunDeterminismTest=N can use it.
    /// </summary>
    static string _record, _last;
    /// <summary>
    /// How many trace lines have already been printed, so each Wait prints only the new ones.
    /// </summary>
    static int _traced;

    public static string RecordPath => Path.Combine(Application.persistentDataPath, "Output/build-record.txt");
    public static string TracePath => Path.Combine(Application.persistentDataPath, "Output/trace.txt");

    public static void Run(string[] args)
    {
        // The value after -path or -corrupt is read from the next argument; a missing or
        // non-numeric value throws.
        int p = Array.IndexOf(args, "-path"), c = Array.IndexOf(args, "-corrupt");
        int corrupt = c >= 0 ? int.Parse(args[c + 1]) : -1;
        // Flags begin with '-', so any argument starting with an uppercase letter is taken as an
        // editor button.
        var buttons = args.Where(a => char.IsUpper(a[0])).ToArray();
        bool play = args.Contains("-play");
        if (!play && !args.Contains("-record") && buttons.Length == 0)
        {
            Console.WriteLine(Usage);
            return;
        }
        // Any button puts the host in editor mode, where nothing starts until a button is pressed.
        Load(args, p >= 0 ? args[p + 1] : null, buttons.Length > 0, corrupt);
        if (buttons.Length == 0)
            Wait(play ? "-play" : "-record");
        foreach (var button in buttons)
            Press(button, corrupt);
    }

    // Starts the player with args (in the editor, idle): the main scene, whose handler loads the persistent world's scene.
    static void Load(string[] args, string path, bool editor, int corrupt)
    {
        EngineHost.Reset();
        // The handler reads -record or -play from these arguments.
        EngineHost.SetCommandLineArgs(args);
        EngineHost.SetIsEditor(editor);
        if (path != null)
            EngineHost.SetPersistentDataPath(path);
        // The tracer is closed before its file is deleted, so the run starts with an empty trace.
        GGUtil.Tracer.Close();
        if (File.Exists(TracePath))
            File.Delete(TracePath);
        _traced = 0;
        // Read before the scene is built, because Build hands this text to the handler as its
        // recorded results.
        _record = args.Contains("-play") ? Corrupt(ReadRecord(), corrupt) : null;
        _last = null;
        CreateAssets();
        EngineHost.RegisterScene(Name, 0, Build);
        EngineHost.RegisterScene("determinism-test-persistent-world", -1, () => new GameObject("DeterminismTestPersistentWorld").AddComponent<DeterminismTestPersistentWorld>().isPersistent = true);
        EngineHost.LoadScene(Name);
        if (editor)
            EngineHost.RunFrames(2);
    }

    // The project's assets: game data, a few static items and the prefabs the data names.
    static void CreateAssets()
    {
        Data<DetTestSpaceData>().worldSize = 200;
        Data<DetTestHealthGameData>().numToCreate = 50;
        var inventory = Data<DetTestInventoryGameData>();
        inventory.entitiesToCreate = 10;
        inventory.operationsPerFrame = 5;
        for (int i = 0; i < 3; i++)
            Data<Inventory.Unity.StaticItem>().name = "Item" + i;
        var shooters = Data<DetTestHandleShootersGameData>();
        shooters.numToCreate = 10;
        shooters.prefab = Prefab("Shooter", new PositionComp(), new AimComp { aim = new float2(0, 1) }, new ProjectileGunComp(), new GunCooldownMultiplierComp { multiplier = 1 },
            new ReloadComp { ammo = 3, magazineSize = 3 }, new MeleeComp { cooldownFrames = 10, range = 1 });
        Data<CastSpellsGameData>().spellPrefab = Prefab("Spell", new PositionComp(), new ProjectileComp(), new HeadingComp());
        var inWorld = Data<CreateEntitiesInWorldGameData>();
        inWorld.numToSpawn = 30;
        inWorld.prefab = Prefab("Barrel", new PositionComp(), new TilePositionComp(), new ElementalComp<TemperatureElement>(), new LiquidComp<WaterLiquid>(),
            new LiquidComp<OilLiquid>(), new LiquidComp<PoisonLiquid>(), new LiquidComp<ChaosLiquid>());
        Data<GunGameData>().visualSpawnDistanceOut = 0.5f;
        _physics = Data<PhysicsSettingsData>();
    }

    /// <summary>
    /// Every call makes a new instance, so each data type here is created once and filled in place.
    /// </summary>
    static T Data<T>() where T : ScriptableObject => ScriptableObject.CreateInstance<T>();

    static GameObject Prefab(string name, params object[] components)
    {
        var prefab = EngineHost.CreatePrefab(name);
        prefab.AddComponent<ECSGameObject>();
        foreach (var value in components)
        {
            // The behaviour type is closed over the value's runtime type, e.g. a PositionComp
            // gives ECSComponentBehaviour<PositionComp>, whose public value field is then set by
            // reflection.
            var behaviour = prefab.AddComponent(typeof(ECSComponentBehaviour<>).MakeGenericType(value.GetType()));
            behaviour.GetType().GetField("value").SetValue(behaviour, value);
        }
        return prefab;
    }

    public static void Build()
    {
        handler = new GameObject("DeterminismTestHandler").AddComponent<DeterminismTestHandler>();
        SceneUtil.Set(handler, "_numOfFramesToRun", Frames);
        SceneUtil.Set(handler, "_yieldEveryInSeconds", 0f);
        SceneUtil.Set(handler, "_physicsSettings", _physics);
        if (_record != null)
            SceneUtil.Set(handler, "_recordedResults", new TextAsset(_record));
        var canvas = new GameObject("Canvas");
        ui = canvas.AddComponent<DeterminismTestUI>();
        ui.handler = handler;
        ui.backgroundImg = Child<Image>(canvas, "Background");
        ui.progressFillBarImg = Child<Image>(canvas, "ProgressFill");
        ui.progressText = Child<Text>(canvas, "Progress");
        ui.stateText = Child<Text>(canvas, "State");
        ui.infoText = Child<Text>(canvas, "Info");
        ui.successColor = new Color(0, 1, 0);
        ui.failureColor = Color.red;
        new GameObject("DeterminismTestWorld").AddComponent<DeterminismTestWorld>();
    }

    static T Child<T>(GameObject parent, string name) where T : Component
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        return child.AddComponent<T>();
    }

    static string ReadRecord() => File.Exists(RecordPath) ? File.ReadAllText(RecordPath) : "";

    static string Corrupt(string record, int n)
    {
        if (n < 0)
            return record;
        // The record is a comma-separated list of unsigned numbers; n must name a numeric entry,
        // or Parse or the index throws.
        var values = record.Split(',');
        // The interpolation reads the old entry before the assignment, so "5,7,9" with n 1 prints
        // 7 -> 8 and returns "5,8,9"; uint.MaxValue would wrap to 0.
        Console.WriteLine($"record entry {n} changed: {values[n]} -> {values[n] = (uint.Parse(values[n]) + 1).ToString()}");
        return string.Join(",", values);
    }

    // Clicks an editor button (BUTTON=N: N frames) and waits for its job to end.
    static void Press(string button, int corrupt)
    {
        // The number after '=' is the frame count, e.g. "RecordChecksums=5" gives 5; buttons
        // without '=' get 0.
        int n = button.Contains('=') ? int.Parse(button.Split('=')[1]) : 0;
        if (button.StartsWith("RecordChecksums="))
            handler.RecordChecksums(n);
        else if (button == "RecordChecksums")
            handler.RecordChecksums();
        else if (button.StartsWith("RunDeterminismTest="))
            handler.RunDeterminismTest(Corrupt(_last ?? ReadRecord(), corrupt), n);
        else if (button == "RunDeterminismTest")
            handler.RunDeterminismTest();
        else if (button == "ReloadScene")
            handler.ReloadScene();
        else
        {
            Console.WriteLine(Usage);
            return;
        }
        Wait(button);
    }

    /// <summary>
    /// Relies on the enum's order: busy means a state strictly between NotStarted and
    /// CompleteRecording.
    /// </summary>
    static bool Busy => handler.state > DeterminismTestState.NotStarted && handler.state < DeterminismTestState.CompleteRecording;

    // Runs frames until the job ends (or a few, if none starts); prints the UI, the record and the new trace lines.
    static void Wait(string job)
    {
        bool started = false;
        int idle = 0;
        // Until a job is seen busy, each frame counts as idle and the wait gives up after 11; once
        // one starts, started stays true and the wait ends on the first frame it is not busy, with
        // 10000 as the frame limit.
        EngineHost.RunUntil(() => (started |= Busy) ? !Busy : ++idle > 10, 10000);
        // One more frame lets the UI show the final state before it is printed.
        EngineHost.RunFrame();
        Console.WriteLine($"-- {job}: state \"{ui.stateText.text}\", progress \"{ui.progressText.text}\" (fill {ui.progressFillBarImg.fillAmount}), info \"{ui.infoText.text}\", background {ui.backgroundImg.color}");
        // "ecord" matches both -record and the RecordChecksums buttons.
        if (job.Contains("ecord") && handler.recordResult != null)
        {
            // The checksum count is one less than the comma-split pieces, e.g. "3,4," gives 2.
            Console.WriteLine($"recordResult ({handler.recordResult.Split(',').Length - 1} checksums){(_last == null ? "" : ", same as the last record: " + (_last == handler.recordResult))}: {handler.recordResult}");
            _last = handler.recordResult;
        }
        Console.WriteLine($"record file: {RecordPath}{(File.Exists(RecordPath) ? "" : " (none)")}\ntrace file: {TracePath}");
        var lines = TraceLines();
        // Hides the per-frame checksum lines of the form "[DET TEST] N: NAME K" and "World
        // Checksum:" lines, but not names starting "WORLD ", and prints the rest.
        foreach (var line in lines.Skip(_traced).Where(l => !Regex.IsMatch(l, @"^\[DET TEST\] -?\d+: ((?!WORLD )\S+|World Checksum:) \d+$")))
            Console.WriteLine("  trace: " + line);
        _traced = lines.Length;
    }

    public static string[] TraceLines()
    {
        if (!File.Exists(TracePath))
            return new string[0];
        // FileShare.ReadWrite lets the file be read while the tracer may still hold it open for
        // writing.
        using (var reader = new StreamReader(new FileStream(TracePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            return reader.ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries);
    }
}
