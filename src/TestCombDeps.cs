/*
 * Benchmarks Unity's JobHandle.CombineDependencies every frame through a series of loops, each
 * repeating one combine pattern `iterations` times. The patterns cover default handles only,
 * scheduled empty jobs mixed with default handles, two chains of depDepth dependent jobs, the two-
 * and three-handle overloads, and the NativeArray overload at lengths 1, 10 and 100 with different
 * mixes of scheduled and default entries. Every loop that schedules a job completes the combined
 * handle in the same iteration, so no job outlives its iteration.
 */
using System;
using Unity.Collections;
using Unity.Jobs;
using UnityEngine;
using UnityEngine.Profiling;
using UnityEngine.Serialization;

/// <summary>
/// This should be ran in release mode for most correct timings
/// </summary>
public class TestCombDeps : MonoBehaviour
{
    /// <summary>
    /// Repetitions of each test loop per frame; at zero or below every loop is skipped, though the
    /// NativeArrays are still allocated and disposed.
    /// </summary>
    public int iterations;
    /// <summary>
    /// Length of each of the two job chains built in the dependency-depth loops.
    /// </summary>
    public int depDepth = 100;

    /// <summary>
    /// Does no work, so the measured time is only the overhead of scheduling, combining and
    /// completing.
    /// </summary>
    private struct EmptyJob : IJob
    {
        public void Execute()
        {
        }
    }

    private void Update()
    {
        Unity.Jobs.JobHandle handle = new Unity.Jobs.JobHandle();
        // Combines two default handles with no job scheduled at all.
        for (int i = 0; i < iterations; i++) {
            handle = Unity.Jobs.JobHandle.CombineDependencies(new Unity.Jobs.JobHandle(), new Unity.Jobs.JobHandle());
        }

        for (int i = 0; i < iterations; i++) {
            handle = Unity.Jobs.JobHandle.CombineDependencies(new Unity.Jobs.JobHandle(), new Unity.Jobs.JobHandle());
        }

        for (int i = 0; i < iterations; i++) {
            // Combines one real job handle with a default one.
            handle = new EmptyJob().Schedule();
            handle = Unity.Jobs.JobHandle.CombineDependencies(handle, new Unity.Jobs.JobHandle());
            handle.Complete();
        }

        for (int i = 0; i < iterations; i++) {
            var a = new EmptyJob().Schedule();
            var b = new EmptyJob().Schedule();
            handle = Unity.Jobs.JobHandle.CombineDependencies(a, b);
            handle.Complete();
        }

        // Builds two independent chains, each job scheduled after the previous one, then combines
        // their tails; with depDepth 100 each iteration schedules 200 jobs.
        for (int i = 0; i < iterations; i++) {
            var a = new Unity.Jobs.JobHandle();
            var b = new Unity.Jobs.JobHandle();
            for (int j = 0; j < depDepth; j++) {
                a = new EmptyJob().Schedule(a);
                b = new EmptyJob().Schedule(b);
            }

            handle = Unity.Jobs.JobHandle.CombineDependencies(a, b);
            handle.Complete();
        }

        // Same chains, but each job is completed right after scheduling, so the final combine
        // receives handles of jobs that are already finished.
        for (int i = 0; i < iterations; i++) {
            Unity.Jobs.JobHandle a = default;
            Unity.Jobs.JobHandle b = default;
            for (int j = 0; j < depDepth; j++) {
                a = new EmptyJob().Schedule(a);
                b = new EmptyJob().Schedule(b);
                a.Complete();
                b.Complete();
            }

            handle = Unity.Jobs.JobHandle.CombineDependencies(a, b);
            handle.Complete();
        }

        for (int i = 0; i < iterations; i++) {
            handle = new EmptyJob().Schedule();
            handle = Unity.Jobs.JobHandle.CombineDependencies(handle, new Unity.Jobs.JobHandle(), new Unity.Jobs.JobHandle());
            handle.Complete();
        }

        for (int i = 0; i < iterations; i++) {
            var a = new EmptyJob().Schedule();
            var b = new EmptyJob().Schedule();
            handle = Unity.Jobs.JobHandle.CombineDependencies(a, b, new Unity.Jobs.JobHandle());
            handle.Complete();
        }

        // Passes b twice to the three-handle overload, timing a combine that contains a duplicate
        // dependency.
        for (int i = 0; i < iterations; i++) {
            var a = new EmptyJob().Schedule();
            var b = new EmptyJob().Schedule();
            handle = Unity.Jobs.JobHandle.CombineDependencies(a, b, b);
            handle.Complete();
        }

        {
            string[] sampleNames = new string[] { $"Array Empty 1", $"Array Empty  10", $"Array Empty 100" };

            int count = 0;
            // j takes 1, 10 and 100, so count indexes the three sample names in order.
            for (int j = 1; j <= 100; j *= 10) {
                string sampleName = sampleNames[count++];

                // The array is zero-filled by default, so every entry is a default handle.
                NativeArray<Unity.Jobs.JobHandle> handles = new NativeArray<Unity.Jobs.JobHandle>(j, Allocator.Temp);
                for (int i = 0; i < iterations; i++) {
                    handle = Unity.Jobs.JobHandle.CombineDependencies(handles);
                }

                handles.Dispose();
            }
        }

        {
            string[] sampleNames = new string[] {
                $"Array Real 1",
                $"Array Real 1 Empty 9",
                $"Array Real 1 Empty 99"
            };

            int count = 0;
            for (int j = 1; j <= 100; j *= 10) {
                string sampleName = sampleNames[count++];

                NativeArray<Unity.Jobs.JobHandle> handles = new NativeArray<Unity.Jobs.JobHandle>(j, Allocator.Temp);
                for (int i = 0; i < iterations; i++) {
                    // Only slot 0 holds a scheduled job and the rest stay default; with j = 10
                    // that gives one real and nine default handles.
                    handles[0] = new EmptyJob().Schedule();
                    handle = Unity.Jobs.JobHandle.CombineDependencies(handles);
                    handle.Complete();
                }

                handles.Dispose();
            }
        }

        {
            string[] sampleNames = new string[] {
                $"Array Real 1",
                $"Array Real 9 Empty 1",
                $"Array Real 99 Empty 1"
            };

            int count = 0;
            for (int j = 1; j <= 100; j *= 10) {
                string sampleName = sampleNames[count++];

                NativeArray<Unity.Jobs.JobHandle> handles = new NativeArray<Unity.Jobs.JobHandle>(j, Allocator.Temp);
                for (int i = 0; i < iterations; i++) {
                    // Fills every slot except the last; with j = 1 no job is scheduled and the
                    // combine sees a single default handle.
                    for (int k = 0; k < j - 1; k++) {
                        handles[k] = new EmptyJob().Schedule();
                    }

                    handle = Unity.Jobs.JobHandle.CombineDependencies(handles);
                    handle.Complete();
                }

                handles.Dispose();
            }
        }
    }
}
