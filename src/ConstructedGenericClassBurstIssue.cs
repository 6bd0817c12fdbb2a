/*
 * Runs a Burst-compiled job declared inside a generic class, using a runner created through
 * Activator.CreateInstance as the closed type JobRunner<int>. The job's only call is a
 * BurstDiscard method, which Burst strips, so the error log appears only if the job runs as
 * managed code.
 */
using Unity.Burst;
using Unity.Jobs;
using UnityEngine;

public class ConstructedGenericClassBurstIssue : MonoBehaviour
{
    public abstract class JobRunnerBase
    {
        protected abstract void RunJobInternal();

        public void RunJob()
        {
            RunJobInternal();
        }
    }

    public class JobRunner<T> : JobRunnerBase where T : struct
    {
        [BurstCompile]
        private struct TestJobX : IJob
        {
            public void Execute()
            {
                DiscardedError();
            }

            [BurstDiscard]
            void DiscardedError()
            {
                Debug.LogError("ERROR ERROR 2");
            }
        }

        protected override void RunJobInternal()
        {
            var jobData = new TestJobX();
            var handle = new JobHandle();

            handle = jobData.Schedule(handle);
            // Complete blocks until the job finishes, so any log happens inside Start.
            handle.Complete();
        }
    }

    private T CreateRunner<T>() where T : JobRunnerBase
    {
        return (T)System.Activator.CreateInstance(typeof(T));
    }

    void Start()
    {
        CreateRunner<JobRunner<int>>().RunJob();
    }
}
