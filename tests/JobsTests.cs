/*
 * Runs job behaviours inside a reset engine host and checks their console output for results and
 * errors. RunScene registers a scene built by a callback, loads it, optionally presses Space
 * before any frame, and returns everything printed over the requested frames.
 */
using System;
using UnityEngine;
using Xunit;

public class JobsTests
{
    private static string RunScene(Action build, int frames, bool pressSpace = false)
    {
        return Capture.Output(() =>
        {
            // Resetting first keeps state from an earlier test out of this scene.
            EngineHost.Reset();
            EngineHost.RegisterScene("jobs", 0, build);
            EngineHost.LoadScene("jobs");
            // Space is pressed after loading and before any frame runs.
            if (pressSpace)
                EngineHost.PressKey(KeyCode.Space);
            EngineHost.RunFrames(frames);
        });
    }

    [Fact]
    public void JobsSceneShowsEveryResult()
    {
        string output = Capture.Output(() => JobsScene.Run(new string[0]));

        Assert.Equal(1, Capture.Count(output, "Done!"));
        Assert.Contains("1 - Scheduled: ", output);
        Assert.Contains("2 - Scheduled: ", output);
        // Five equals the single error from the constructed generic job plus the four from the
        // two-deep runners, as checked by the last two tests.
        Assert.Equal(5, Capture.Count(output, "ERROR: ERROR ERROR 2"));
    }

    [Fact]
    public void CombDepsRunsEveryCaseWithoutError()
    {
        string output = RunScene(() =>
        {
            var behaviour = new GameObject("comb").AddComponent<TestCombDeps>();
            // Two iterations at a dependency depth of 5 over 2 frames must print no ERROR.
            behaviour.iterations = 2;
            behaviour.depDepth = 5;
        }, 2);

        Assert.DoesNotContain("ERROR", output);
    }

    [Fact]
    public void CombineDependenciesWaitsForTheChainThenLogsDone()
    {
        string output = RunScene(() => new GameObject("combine").AddComponent<JobHandleCombineDependenciesTempJob>(), 2);

        Assert.Equal(1, Capture.Count(output, "Done!"));
    }

    [Fact]
    public void LongWorkLogsTimingsOnlyWhenSpaceIsPressed()
    {
        Action build = () => new GameObject("long").AddComponent<TestLongWorkTempJob>();

        // Without Space no timing line appears; with it both jobs log times, matched loosely
        // because the values may use exponent notation.
        Assert.DoesNotContain("Scheduled", RunScene(build, 2));
        string output = RunScene(build, 2, true);
        Assert.Matches(@"1 - Scheduled: [\d.E-]+ Complete: [\d.E-]+", output);
        Assert.Matches(@"2 - Scheduled: [\d.E-]+ Complete: [\d.E-]+", output);
    }

    [Fact]
    public void BurstDiscardedErrorRunsOnceForTheConstructedGenericJob()
    {
        string output = RunScene(() => new GameObject("generic").AddComponent<ConstructedGenericClassBurstIssue>(), 1);

        Assert.Equal(1, Capture.Count(output, "ERROR: ERROR ERROR 2"));
    }

    [Fact]
    public void BurstDiscardedErrorRunsForEachTwoDeepRunner()
    {
        string output = RunScene(() => new GameObject("twoDeep").AddComponent<TwoDeepClassBurstIssue>(), 1);

        Assert.Equal(4, Capture.Count(output, "ERROR: ERROR ERROR 2"));
    }
}
