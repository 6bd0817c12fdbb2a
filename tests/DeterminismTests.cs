/*
 * Drives the determinism scene with command-line style arguments in a fresh temporary folder per
 * test, so one test's record file never reaches another. Run returns captured console output, and
 * assertions then read the static scene state it leaves behind, such as the record path, trace
 * lines, handler and main world, so each read must follow the Run it depends on. Several tests
 * record some frames and then query the main world's entity manager directly to check spawns,
 * fire, guns and spells.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using GGECS;
using Unity.Collections;
using Unity.Mathematics;
using UnityEngine;
using Xunit;

public class DeterminismTests
{
    /// <summary>
    /// Each call makes a new GUID folder name; the "N" format gives 32 hex digits with no dashes.
    /// </summary>
    static string NewDir() => Path.Combine(Path.GetTempPath(), "determinism-tests", Guid.NewGuid().ToString("N"));

    /// <summary>
    /// Appends "-path dir" after the caller's arguments, so the scene reads and writes its record
    /// under that folder.
    /// </summary>
    static string Run(string dir, params string[] args) => Capture.Output(() => DeterminismScene.Run(args.Concat(new[] { "-path", dir }).ToArray()));

    static ECSEntity[] Query(EntityManager em, params CompType[] types)
    {
        // Copies the results out of the native Temp array into a managed array so LINQ and Assert
        // can work on them.
        var entities = em.CreateDefaultEntityQuery(types).GetEntitiesArray(Allocator.Temp);
        return Enumerable.Range(0, entities.Length).Select(i => entities[i]).ToArray();
    }

    // The editor's RecordChecksums(frames) on a fresh scene; returns the main world's entities.
    static EntityManager Recorded(int frames)
    {
        // The output is discarded; only the world state left behind is used.
        Run(NewDir(), "RecordChecksums=" + frames);
        return GameUniverse.mainWorld.world.entityManager;
    }

    [Fact]
    public void RecordWritesTheSameChangingChecksumsTwice()
    {
        string dir = NewDir();
        // Two recordings in the same folder must produce identical file text.
        Assert.Contains("state \"CompleteRecording :)\"", Run(dir, "-record"));
        string record = File.ReadAllText(DeterminismScene.RecordPath);
        Run(dir, "-record");

        Assert.Equal(record, File.ReadAllText(DeterminismScene.RecordPath));
        var values = record.Split(',');
        // The record holds Frames + 2 comma-separated values; if Frames were 10 that would be 12
        // values.
        Assert.Equal(DeterminismScene.Frames + 2, values.Length);
        // All values being distinct means the checksum changes on every frame.
        Assert.Equal(values.Length, values.Distinct().Count());
        // Each of the Frames + 1 frames must leave 8 trace lines of the form "[DET TEST] n: Name
        // number".
        Assert.Equal(8 * (DeterminismScene.Frames + 1), DeterminismScene.TraceLines().Count(l => Regex.IsMatch(l, @"^\[DET TEST\] \d+: [\w<>]+ \d+$")));
    }

    [Fact]
    public void PlayPassesAgainstTheRecord()
    {
        string dir = NewDir();
        Run(dir, "-record");

        // Playing back against the record just written must end passed at full progress.
        Assert.Contains("state \"CompletePassed :)\", progress \"100%\"", Run(dir, "-play"));
    }

    [Fact]
    public void PlayFailsOnTheFrameWhoseChecksumChanged()
    {
        string dir = NewDir();
        Run(dir, "-record");
        var values = File.ReadAllText(DeterminismScene.RecordPath).Split(',');

        // With frame 7 corrupted, the failure info quotes the recorded value at index 7.
        string output = Run(dir, "-play", "-corrupt", "7");
        Assert.Contains("ERROR: Dettest checksum mismatch on frame 7", output);
        // Only the start of the RGBA text is matched, which is enough to check that the background
        // is red.
        Assert.Contains($"state \"CompleteFailed :'(\", progress \"30%\" (fill 0.3), info \"Frame Failed: 7 Checksum: {values[7]}\", background RGBA(1.000, 0.000", output);
        // When frame 0 is corrupted, the error names frame 0 but the info text shows -1, still
        // quoting values[0].
        output = Run(dir, "-play", "-corrupt", "0");
        Assert.Contains("ERROR: Dettest checksum mismatch on frame 0", output);
        Assert.Contains($"info \"Frame Failed: -1 Checksum: {values[0]}\"", output);
    }

    [Fact]
    public void EditorButtonsReplayTheRecordFileOnlyOnceWritten()
    {
        string dir = NewDir();
        // Without a record file, running the test leaves the state NotStarted and traces a load
        // failure.
        Assert.Contains("state \"NotStarted\"", Run(dir, "RunDeterminismTest"));
        Assert.Contains("[DET TEST] 0: Failed to start determinism test: Could not load test file", DeterminismScene.TraceLines());

        // RecordChecksums writes the file earlier in the same run, so the following
        // RunDeterminismTest finds it and passes.
        Assert.Contains("state \"CompletePassed :)\"", Run(dir, "RecordChecksums", "RunDeterminismTest"));
    }

    [Fact]
    public void RecordChecksumsOfNFramesWritesTheFileOnlyWhenAsked()
    {
        // The argument form records 3 frames without writing a file.
        Run(NewDir(), "RecordChecksums=3");
        Assert.False(File.Exists(DeterminismScene.RecordPath));

        // Passing true asks for the file, which is compared with recordResult after 20 frames.
        DeterminismScene.handler.RecordChecksums(3, true);
        EngineHost.RunFrames(20);
        Assert.Equal(DeterminismScene.handler.recordResult, File.ReadAllText(DeterminismScene.RecordPath));
    }

    [Fact]
    public void ReloadSceneRecordsTheSameFromAFreshWorld()
    {
        // The reload between the two recordings must still give an identical record from the new
        // world.
        string output = Run(NewDir(), "RecordChecksums=5", "ReloadScene", "RecordChecksums=5");

        Assert.Contains("same as the last record: True", output);
        // Two RECORD WORLD traces show that each recording started once.
        Assert.Equal(2, Capture.Count(output, "  trace: [DET TEST] 0: **** RECORD WORLD ****"));
        // Exactly two worlds in the universe list are non-null after the reload.
        Assert.Equal(2, GameUniverse.worlds.Count(w => w != null));
    }

    [Fact]
    public void WorldCreatorsSpawnWhatTheirDataAsks()
    {
        // Zero recorded frames leaves only what the world creators spawned.
        var em = Recorded(0);

        Assert.Equal(30, Query(em, CompType.ReadOnly<TilePositionComp>()).Length);
        Assert.Equal(50, Query(em, CompType.ReadOnly<HealthComp>()).Length);
        Assert.Equal(10, Query(em, CompType.ReadOnly<Inventory.InventoryComp>()).Length);
        var shooters = Query(em, CompType.ReadOnly<ProjectileGunComp>()).Select(e => em.GetComponent<PositionComp>(e).position).ToArray();
        // The 10 shooters must sit at 10 distinct positions, each within 95 units of the origin on
        // both axes.
        Assert.Equal(10, shooters.Distinct().Count());
        Assert.All(shooters, p => Assert.True(System.Math.Abs(p.x) <= 95f && System.Math.Abs(p.y) <= 95f));
    }

    [Fact]
    public void FireSkipsEntitiesAlreadyOnFireThroughTheExcludeQuery()
    {
        var em = Recorded(3);
        var burning = Query(em, CompType.ReadOnly<IsOnFireComp>());
        // Burning entities get temperature 99; after one manual frame none of them may hold
        // math.EPSILON, while at least one newly burning entity must.
        foreach (var e in burning)
            em.SetComponent(e, new ElementalComp<TemperatureElement> { compAmount = 99 });
        var universe = DeterminismScene.handler.GetGameUniverse();
        // One frame is stepped by hand, BeginFrame and then UpdateSimulation.
        universe.BeginFrame();
        universe.UpdateSimulation();

        Assert.DoesNotContain(burning, e => em.GetComponent<ElementalComp<TemperatureElement>>(e).compAmount == math.EPSILON);
        Assert.Contains(Query(em, CompType.ReadOnly<IsOnFireComp>()), e => !burning.Contains(e) && em.GetComponent<ElementalComp<TemperatureElement>>(e).compAmount == math.EPSILON);
    }

    [Fact]
    public void ManualGunTriggersReachTheGunThenTheMeleeTriggerSystem()
    {
        Recorded(8);
        var world = GameUniverse.mainWorld.world;
        // Exclude<AutoGunComp> keeps only the guns without automatic firing.
        var guns = Query(world.entityManager, CompType.ReadOnly<ProjectileGunComp>(), CompType.Exclude<AutoGunComp>());

        Assert.NotEmpty(guns);
        // After 8 frames every manual gun must appear as a shooter in the shared ProjectileBuffer
        // and as a source in the ImpactBuffer.
        Assert.All(guns, g => Assert.Contains(world.GetShared<ProjectileBuffer>().shots, s => s.shooter == g));
        Assert.All(guns, g => Assert.Contains(world.GetShared<ImpactBuffer>().impacts, i => i.source == g));
    }

    [Fact]
    public void SpellsQueuedInTheCommandBufferAppearWithTheirComponentsSet()
    {
        var em = Recorded(4);
        var spells = Query(em, CompType.ReadOnly<ProjectileComp>());

        // Four recorded frames at 20 spells each give 80 projectiles.
        Assert.Equal(4 * 20, spells.Length);
        Assert.All(spells, e => Assert.NotEqual(0f, math.lengthsq(em.GetComponent<HeadingComp>(e).heading)));
        // Each impactor carries at least one of an applier, an electric arc or a poison stack.
        Assert.All(spells, e => Assert.True(em.GetComponent<ImpactorComp>(e).desc.hasApplier || em.GetComponent<ImpactorComp>(e).desc.hasElectricArc || em.GetComponent<ImpactorComp>(e).desc.hasPoisonStack));
        var positions = spells.Select(e => em.GetComponent<PositionComp>(e).position).ToArray();
        // At least one spell lies where x is positive and y is negative.
        Assert.Contains(positions, p => p.x > 0 && p.y < 0);
    }
}
