// Scene `jobs`: the five job-system behaviours, each on its own GameObject; a few frames run and
// Space is pressed once for TestLongWorkTempJob.
using System;
using UnityEngine;

public static class JobsScene
{
    public const string Name = "jobs";

    public static void Run(string[] args)
    {
        EngineHost.Reset();
        EngineHost.RegisterScene("jobs", 0, Build);
        EngineHost.LoadScene("jobs");
        // Four frames run; Space is pressed just before frame 3.
        for (int frame = 1; frame <= 4; frame++)
        {
            if (frame == 3)
            {
                Console.WriteLine("-- Space pressed");
                EngineHost.PressKey(KeyCode.Space);
            }
            Console.WriteLine($"-- frame {frame}");
            EngineHost.RunFrame();
        }
    }

    public static void Build()
    {
        var combDeps = new GameObject("TestCombDeps").AddComponent<TestCombDeps>();
        // Three iterations with a dependency depth of 10.
        combDeps.iterations = 3;
        combDeps.depDepth = 10;
        new GameObject("JobHandleCombineDependenciesTempJob").AddComponent<JobHandleCombineDependenciesTempJob>();
        new GameObject("TestLongWorkTempJob").AddComponent<TestLongWorkTempJob>();
        new GameObject("ConstructedGenericClassBurstIssue").AddComponent<ConstructedGenericClassBurstIssue>();
        new GameObject("TwoDeepClassBurstIssue").AddComponent<TwoDeepClassBurstIssue>();
    }
}
