/*
 * Schedules small job chains behind a job that spins for three seconds, then polls the resulting
 * handle each frame from a coroutine and logs Done! once it completes. Start runs only the chained
 * variant. The other coroutines build a fan-out of two jobs, combined either directly or through a
 * Temp NativeArray, and a direct chain.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Unity.Collections;
using Unity.Jobs;
using Debug = UnityEngine.Debug;

public class JobHandleCombineDependenciesTempJob : UnityEngine.MonoBehaviour
{
    void Start()
    {
        StartCoroutine(TestThroughlineCo());
    }

    IEnumerator TestThroughlineCo()
    {
        JobHandle handle = default;
        handle = new WaitJob().Schedule(handle);
        var j1 = new EmptyJob().Schedule(handle);
        var j2 = new EmptyJob().Schedule(j1);
        var j3 = new EmptyJob().Schedule(j2);
        // j1, j2 and j3 already run in sequence, so the combined handle finishes when j3 does,
        // about three seconds after scheduling.
        handle = JobHandle.CombineDependencies(j1, j2, j3);

        while (!handle.IsCompleted)
        {
            yield return null;
        }
        // Complete is still called after IsCompleted turns true, because the job system expects
        // every scheduled handle to be completed.
        handle.Complete();
        Debug.Log($"Done!");
    }

    struct EmptyJob:IJob
    {
        public void Execute()
        {
        }
    }

    IEnumerator TestCombineJobsCo()
    {
        JobHandle handle = default;
        handle = new WaitJob().Schedule(handle);

        var leftHand =
        new EmptyJob().Schedule(handle);
        var rightHand = new EmptyJob().Schedule(handle);

        handle = JobHandle.CombineDependencies(leftHand, rightHand);

        while (!handle.IsCompleted)
        {
            yield return null;
        }
        handle.Complete();
        Debug.Log($"Done!");
    }

    struct WaitJob : IJob
    {
        public void Execute()
        {
            var sw = Stopwatch.StartNew();

            // Busy-waits on a Stopwatch for 3000 ms so that the dependent jobs visibly wait.
            while (sw.ElapsedMilliseconds < 3000)
            {
            }
        }
    }
    IEnumerator TestCombineNativeArrayCo()
    {
        JobHandle handle = default;
        handle = new WaitJob().Schedule(handle);
        NativeArray<JobHandle> combineArray = new NativeArray<JobHandle>(2, Allocator.Temp);

        var leftHand =
        new EmptyJob().Schedule(handle);
        var rightHand = new EmptyJob().Schedule(handle);

        combineArray[0] = leftHand;
        combineArray[1] = rightHand;

        handle = JobHandle.CombineDependencies(combineArray);

        // The array is disposed right after CombineDependencies returns, before the combined
        // handle is waited on.
        combineArray.Dispose();
        while (!handle.IsCompleted)
        {
            yield return null;
        }
        handle.Complete();
        Debug.Log($"Done!");
    }

    IEnumerator TestDirectDependencyCo()
    {
        JobHandle handle = default;
        handle = new WaitJob().Schedule(handle);

        handle = new EmptyJob().Schedule(handle);
        handle = new EmptyJob().Schedule(handle);

        while (!handle.IsCompleted)
        {
            yield return null;
        }
        handle.Complete();
        Debug.Log($"Done!");
    }
}
