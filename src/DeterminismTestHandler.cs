/*
 * Runs a fixed simulation from a set start and either records a checksum of the world state for
 * each frame, or replays the run and compares each frame's checksum with a recording. Both
 * coroutines follow the same path: load game data and assets, build the universe with a fixed
 * seed, hash frame 0, then step the simulation frame by frame. Each step folds the per-component
 * checksums into one value. A recording is a comma-separated ASCII list of these values, frame 0
 * first, written under the persistent data path or kept in recordResult. The public state,
 * progress and failure properties are polled by the test UI.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Unity.Burst;
using Unity.Collections;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;
using GGUtil;
using GGUtil.FileIO;
using GGUtil.Hash;
using GGECS;
using GGNet;

public class DeterminismTestHandler : GameHandlerBase
{
    /// <summary>
    /// Recording built into the player; the "-play" command-line path replays this instead of the
    /// file on disk.
    /// </summary>
    [SerializeField]
    private TextAsset _recordedResults;
    [SerializeField]
    private int _numOfFramesToRun;
    /// <summary>
    /// Real time the frame loops may run before yielding one rendered frame; at 0.5, as many
    /// simulation frames as fit in half a second run between yields, and at 0 almost every step
    /// yields.
    /// </summary>
    [SerializeField]
    private float _yieldEveryInSeconds;
    [Space]
    public bool recordDeepTrace;
    [Space]
    [SerializeField]
    private PhysicsSettingsData _physicsSettings;

    private GameUniverse _universe;
    /// <summary>
    /// One default query per world, filled by InitializeStartWorld and used only to trace chunk
    /// layouts.
    /// </summary>
    private List<DefaultEntityQuery> _allChunksQueries = new List<DefaultEntityQuery>();

    /// <summary>
    /// Fraction of frames stepped so far, from 0 to 1.
    /// </summary>
    public float progress { get; private set; }
    public DeterminismTestState state { get; private set; }

    public uint failedChecksum { get; private set; }
    /// <summary>
    /// -1 when the frame 0 checksum mismatched, otherwise the game frame counter at the mismatch.
    /// </summary>
    public long failedFrame { get; private set; }
    public string recordResult { get; private set; }

    public void ReloadScene()
    {
        if (Application.isPlaying)
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        else
            Debug.LogWarning("Only available in play mode!");
    }

    public void RecordChecksums()
    {
        if (Application.isPlaying)
            StartCoroutine(RecordWorld(_numOfFramesToRun, true));
        else
            Debug.LogWarning("Only available in play mode!");
    }

    public void RecordChecksums(int numOfFrames, bool writeToFile = false)
    {
        StartCoroutine(RecordWorld(numOfFrames, writeToFile));
    }

    public void RunDeterminismTest()
    {
        if (Application.isPlaying)
        {
            // Reads the same path RecordWorld writes to when writeToFile is set; a null result
            // stops the test before it starts.
            byte[] rawData = GGFileIO.ReadFile(GGFileIO.GetHandle(FileIOLocation.PERSISTENT_DATA_PATH, "Output/build-record.txt"));
            if (rawData == null)
            {
                DeterminismTest.DetTestTracer.Trace("Failed to start determinism test: Could not load test file");
                return;
            }

            Tracer.Trace("Determinism record file loaded!");

            string recording = Encoding.ASCII.GetString(rawData);
            StartCoroutine(RunTest(recording, _numOfFramesToRun));
        }
        else
            Debug.LogWarning("Only available in play mode!");
    }

    public void RunDeterminismTest(string results, int numOfFrames)
    {
        StartCoroutine(RunTest(results, numOfFrames));
    }

    private void Start()
    {
        StartCoroutine(StartCo());
    }

    private IEnumerator StartCo()
    {
        // Waits for the persistent test world scene to load additively before any run. Automatic
        // runs start only outside the editor, chosen by command-line argument; in the editor the
        // public methods start them.
        yield return Addressables.LoadSceneAsync("determinism-test-persistent-world", LoadSceneMode.Additive, true, 100);

        if (!Application.isEditor)
        {
            if (CmdArgs.HasArgument("-record"))
                StartCoroutine(RecordWorld(_numOfFramesToRun, true));
            else if (CmdArgs.HasArgument("-play"))
                StartCoroutine(RunTest(_recordedResults.text, _numOfFramesToRun));
        }

    }

    private void OnDestroy()
    {
        // Disposes the universe and clears the running flag and game state, so none of it outlives
        // this scene.
        if (_universe != null)
            _universe.Dispose();

        SimUtil.worldRunning = false;
        AssetsManager.CleanupGameState();
    }

    private IEnumerator RunTest(string srcRecording, int numOfFrames)
    {
        DeterminismTest.DetTestTracer.Trace("**** RUN TEST ****");

        BurstSettings.Initialize(this, true);

        state = DeterminismTestState.Initializing;
        yield return null;

        // The recording ends with a comma, so a record of N stepped frames splits into N + 2
        // entries, the last one empty. Entries that fail to parse stay 0.
        string[] values = srcRecording.Split(',');
        if (values.Length == 0)
        {
            Debug.LogError("Invalid Record file!");
            yield break;
        }

        uint[] recordedChecksums = new uint[values.Length];
        for (int i = 0; i < values.Length; i++)
        {
            uint result;
            if (uint.TryParse(values[i], out result))
                recordedChecksums[i] = result;
        }

        // w8 for game data to load
        yield return GameDataCache.InitializeCache();

        // w8 for assets loading
        yield return AssetsManager.PrepareForGameAsync();
        yield return WorldUtil.LoadAssetsAsync();
        yield return AssetsManager.FinalizePostDeserializationAsync();


        yield return InitializeStartWorld();

        //
        // Frame 0 full checksum
        //
        DeterminismTest.DetTestTracer.Trace("---- TESTING ----");
        DeterminismTest.DetTestTracer.Trace("START WORLD CHECKSUM");

        // Allocated with TempJob and disposed right after hashing, once per checked frame.
        var checksums = _universe.GetComponentChecksums(Allocator.TempJob);

        for (int i = 0; i < checksums.Length; i++)
            DeterminismTest.DetTestTracer.TraceCompChecksum(ECSComponentId.GetIdFromIndex(i), checksums[i]);

        uint checksum = GetCompleteChecksum(checksums);

        DeterminismTest.DetTestTracer.Trace($"World Checksum: {checksum}");
        checksums.Dispose();

        // Entry 0 holds the start world checksum, so a mismatch here happens before any simulation
        // step.
        if (recordedChecksums[0] != checksum)
        {
            DeterminismTest.DetTestTracer.Trace("---- FAILED TEST ----");

            failedChecksum = checksum;
            failedFrame = -1;

            state = DeterminismTestState.CompleteFailed;

            TraceChunks();

            Debug.LogError("Dettest checksum mismatch on frame 0");
            yield break;
        }


        state = DeterminismTestState.Running;
        yield return null;

        float lastFrameYieldTime = Time.realtimeSinceStartup;
        for (int i = 0; i < numOfFrames; i++)
        {
            // Simulation frames run back to back, and a rendered frame is given up only once the
            // time budget is used. This keeps the UI updating without capping the test at one step
            // per rendered frame.
            if (Time.realtimeSinceStartup > lastFrameYieldTime + _yieldEveryInSeconds)
            {
                yield return null;
                lastFrameYieldTime = Time.realtimeSinceStartup;
            }

            // Set before the step, so it reads 0.25 while frame 50 of 200 runs, and reaches 1 only
            // after the loop.
            progress = i / (float)numOfFrames;

            //
            // Update Sim
            //
            _universe.BeginFrame();
            _universe.UpdateSimulation();
            _universe.UpdateVisuals();

            //
            // Checksum
            //
            checksums = _universe.GetComponentChecksums(Allocator.TempJob);
            // The checksum array is read only after every scheduled job has been completed.
            _universe.CompleteAllJobs();

            for (int j = 0; j < checksums.Length; j++)
                DeterminismTest.DetTestTracer.TraceCompChecksum(ECSComponentId.GetIdFromIndex(j), checksums[j]);

            checksum = GetCompleteChecksum(checksums);

            DeterminismTest.DetTestTracer.Trace($"World Checksum: {checksum}");
            checksums.Dispose();

            // Entry i + 1 holds the checksum after i + 1 steps, because entry 0 is the start
            // world; for example, the third step (i = 2) is compared with entry 3.
            if (recordedChecksums[i + 1] != checksum)
            {
                DeterminismTest.DetTestTracer.Trace("---- FAILED TEST ----");

                failedChecksum = checksum;
                failedFrame = TimeUtil.gameFrame;

                state = DeterminismTestState.CompleteFailed;

                TraceChunks();

                Debug.LogError($"Dettest checksum mismatch on frame {i + 1}");
                yield break;
            }
        }

        progress = 1;
        yield return null;

        state = DeterminismTestState.CompletePassed;
    }

    /// <summary>
    /// Produces what RunTest consumes: the same setup, then the frame 0 checksum, then one checksum
    /// per stepped frame, each followed by a comma.
    /// </summary>
    private IEnumerator RecordWorld(int numOfFrames, bool writeToFile)
    {
        DeterminismTest.DetTestTracer.Trace("**** RECORD WORLD ****");

        BurstSettings.Initialize(this, true);
        var compilerOptions = BurstCompiler.Options;

        // A Burst setup that is off or not synchronous is only logged, and recording carries on.
        if (!compilerOptions.IsEnabled
            || !compilerOptions.EnableBurstCompilation
            || !compilerOptions.EnableBurstCompileSynchronously)
        {
            Debug.LogError("Burst is disable or not compiling synchronously! This will give broken records!");
        }

        state = DeterminismTestState.Initializing;

        // w8 for data to load
        yield return GameDataCache.InitializeCache();

        // w8 for assets loading
        yield return AssetsManager.PrepareForGameAsync();
        yield return WorldUtil.LoadAssetsAsync();
        yield return AssetsManager.FinalizePostDeserializationAsync();


        yield return InitializeStartWorld();

        StringBuilder sb = new StringBuilder();

        //
        // Frame 0 full checksum
        //

        DeterminismTest.DetTestTracer.Trace("---- RECORDING ----");
        DeterminismTest.DetTestTracer.Trace("START WORLD CHECKSUM");

        var checksums = _universe.GetComponentChecksums(Allocator.TempJob);

        for (int i = 0; i < checksums.Length; i++)
            DeterminismTest.DetTestTracer.TraceCompChecksum(ECSComponentId.GetIdFromIndex(i), checksums[i]);

        uint checksum = GetCompleteChecksum(checksums);

        DeterminismTest.DetTestTracer.Trace($"World Checksum: {checksum}");

        // With deep tracing on, the chunk layout is traced right after each checksum.
        if (recordDeepTrace)
            TraceChunks();

        sb.Append($"{checksum},");
        checksums.Dispose();

        state = DeterminismTestState.Running;

        yield return null;


        float lastFrameYieldTime = Time.realtimeSinceStartup;
        for (int i = 0; i < numOfFrames; i++)
        {
            if (Time.realtimeSinceStartup > lastFrameYieldTime + _yieldEveryInSeconds)
            {
                yield return null;
                lastFrameYieldTime = Time.realtimeSinceStartup;
            }

            progress = i / (float)numOfFrames;

            //
            // Update Sim
            //
            _universe.BeginFrame();
            _universe.UpdateSimulation();
            _universe.UpdateVisuals();
            // Jobs are completed and one rendered frame passes before this frame's checksums are
            // taken.
            _universe.CompleteAllJobs();

            yield return null;

            //
            // Checksum
            //
            checksums = _universe.GetComponentChecksums(Allocator.TempJob);

            for (int j = 0; j < checksums.Length; j++)
                DeterminismTest.DetTestTracer.TraceCompChecksum(ECSComponentId.GetIdFromIndex(j), checksums[j]);

            checksum = GetCompleteChecksum(checksums);

            DeterminismTest.DetTestTracer.Trace($"World Checksum: {checksum}");
            checksums.Dispose();
            sb.Append($"{checksum},");

            if (recordDeepTrace)
                TraceChunks();
        }

        progress = 1;
        state = DeterminismTestState.WritingRecord;
        yield return null;


        if (writeToFile)
        {
            // Same path RunDeterminismTest reads, so a recorded build can be replayed by a later
            // test run.
            string path = "Output/build-record.txt";
            byte[] recording = Encoding.ASCII.GetBytes(sb.ToString());

            GGFileIO.WriteFile(GGFileIO.GetHandle(FileIOLocation.PERSISTENT_DATA_PATH, path), recording);
            yield return null;
        }

        yield return null;

        // Kept in memory whether or not it was written to disk, so callers of RecordChecksums can
        // read it after completion.
        recordResult = sb.ToString();

        yield return null;

        state = DeterminismTestState.CompleteRecording;
        // Closes the tracer only after a recording; a test run leaves it open.
        Tracer.Close();
    }

    private void TraceChunks()
    {
        // Headers are numbered in the order the queries were added, which is the order of
        // GameUniverse.worlds at setup.
        for (int i = 0; i < _allChunksQueries.Count; i++)
        {
            DeterminismTest.DetTestTracer.Trace($"WORLD {i}");
            TraceChunks(_allChunksQueries[i]);
        }
    }

    private void TraceChunks(EntityQueryBase query)
    {
        var chunks = query.GetChunkArray();
        DeterminismTest.DetTestTracer.Trace("CHUNKS");

        StringBuilder types = new StringBuilder();

        for (int i = 0; i < chunks.Length; i++)
        {
            // Allocated with Persistent and disposed after each chunk, so one mask exists at a
            // time.
            ComponentMask compMask = chunks[i].CreateCompMask(Allocator.Persistent);
            // Tests every registered component type index against the chunk's mask.
            for (int j = 0; j < TypeManager.numOfTypes; j++)
            {
                ECSComponentId id = ECSComponentId.GetIdFromIndex(j);
                if (compMask.HasComponent(id))
                {
                    types.Append(id.type.GetFriendlyTypeName() + ", ");
                }
            }
            compMask.Dispose();

            types.Append("\n");
            types.Append($"CHUNK: {i} Entity Count: {chunks[i].entityCount}");

            // Each traced line lists the chunk's type names, each followed by ", ", then a
            // newline, the chunk index and its entity count.
            DeterminismTest.DetTestTracer.Trace($"{types}");
            types.Clear();
        }
    }

    private IEnumerator InitializeStartWorld()
    {
        _universe = GetGameUniverse();

        NetworkSettings netSettings = NetworkSettings.defaultSettings;
        // Copies the physics frame rate into the network settings, so both use one step rate.
        netSettings.framesPerSecond = _physicsSettings.settings.framesPerSecond;

        // Fixed seed, so recording and test runs start from the same random state.
        int randSeed = 42;

        _universe.Initialize(null, netSettings, _physicsSettings.settings, CreateWorldSettings.DEFAULT, -1, false, randSeed);

        // save all chunks queries
        foreach (GameWorld world in GameUniverse.worlds)
            _allChunksQueries.Add(world.world.entityManager.CreateDefaultEntityQuery());

        // w8 for scene load
        yield return null;

        _universe.StartUniverse();

        yield return _universe.GenerateWorldsCo();

        // Marks the main world to be simulated always.
        GameUniverse.mainWorld.alwaysActiveForSimulation = true;

        _universe.ReadyUniverse();
        // Set only after ReadyUniverse; OnDestroy clears it again.
        SimUtil.worldRunning = true;
    }

    private uint GetCompleteChecksum(NativeArray<uint> compChecksums)
    {
        // Folds the per-component checksums, in index order, into one value; both runs use this,
        // so their results compare directly.
        return GGHash.CalculateChecksum(compChecksums);
    }

    /// <summary>
    /// Does nothing on quit.
    /// </summary>
    public override void Quit(bool loadNewScene)
    {
    }
}
