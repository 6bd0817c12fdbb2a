/*
 * Job-system experiments in a MonoBehaviour. Pressing Space times scheduling and completing 10,000
 * empty jobs, first as a plain chain and then as a chain whose handle is combined with each new
 * job, and logs both in milliseconds. The class also holds a pair of jobs that allocate and then
 * free an UnsafeList by passing its pointer through a shared NativeItem. It has a coroutine that
 * polls a long trigonometric job until it finishes and logs the frame count, and a method that
 * logs components containing ECSEntity.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;
using Unity.Jobs;
using Unity.Mathematics;
using UnityEngine;

public class TestLongWorkTempJob : MonoBehaviour
{
    private struct EmptyJob : IJob
    {
        public void Execute()
        {
        }
    }

    struct PersistentDataJob : IJob
    {
        public GGUtil.Containers.NativeItem<ulong> item;

        public unsafe void Execute()
        {
            // Persistent allocation outlives this job; FreePersistentDataJob must run afterwards to
            // free it.
            UnsafeList* listBroken = UnsafeList.Create(4, 4, 4, Allocator.Persistent);
            item.SetValue((ulong)listBroken);
        }
    }

    struct FreePersistentDataJob : IJob
    {
        public GGUtil.Containers.NativeItem<ulong> item;

        public unsafe void Execute()
        {
            // Must run after PersistentDataJob has stored the list pointer as a ulong in the same
            // item.
            UnsafeList* listBroken = (UnsafeList*)item.GetValue();
            UnsafeList.Destroy(listBroken);
        }
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space)) {
            int iterations = 10000;
            float start = Time.realtimeSinceStartup;

            var handle = new JobHandle();
            for (int i = 0; i < iterations; i++) {
                handle = new EmptyJob().Schedule(handle);
            }

            // Seconds spent scheduling alone; endComplete below includes that time, because start
            // is not reset between them.
            float endScheduled = Time.realtimeSinceStartup - start;

            handle.Complete();

            float endComplete = Time.realtimeSinceStartup - start;
            // Resets the clock so the second measurement excludes the first test.
            start = Time.realtimeSinceStartup;

            handle = new JobHandle();
            for (int i = 0; i < iterations; i++) {
                var job = new EmptyJob().Schedule(handle);

                // Each new job already depends on the accumulated handle and is then combined with
                // it, so execution stays serial.
                handle = JobHandle.CombineDependencies(handle, job);
            }

            float endScheduled2 = Time.realtimeSinceStartup - start;

            handle.Complete();

            float endComplete2 = Time.realtimeSinceStartup - start;

            // Elapsed seconds are multiplied by 1000 to log milliseconds.
            Debug.Log($"1 - Scheduled: {endScheduled * 1000} Complete: {endComplete * 1000}");
            Debug.Log($"2 - Scheduled: {endScheduled2 * 1000} Complete: {endComplete2 * 1000}");
        }
    }

    void Button()
    {
        GGECS.ECSUtil.LogComponentsThatContainType(typeof(GGECS.ECSEntity));
    }

    private struct Job : IJob
    {
        public NativeArray<float> result;

        public void Execute()
        {
            float rslt = 24;
            for (int i = 0; i < 10000000; i++) {
                rslt = math.sin(rslt);
                rslt = math.cos(rslt);
                rslt = math.tan(rslt);
                rslt = math.atan2(rslt, rslt);
            }

            result[0] = rslt;
        }
    }

    IEnumerator Co()
    {
        Debug.Log("Starting job");
        Job j = new Job();
        // A TempJob allocation that the job fills with its single result at index 0 and that is
        // disposed once the job is done.
        j.result = new NativeArray<float>(1, Allocator.TempJob);

        var handle = j.Schedule();

        var frames = 0;
        // Polls once per frame instead of blocking; Complete is still required before Dispose so
        // the job system releases the array.
        while (handle.IsCompleted == false) {
            yield return null;
            frames++;
        }

        handle.Complete();
        j.result.Dispose();

        Debug.Log(frames);
    }
}
