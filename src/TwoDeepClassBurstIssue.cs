/*
 * Schedules a Burst-compiled job declared inside a two-parameter generic class, reached through
 * runner subclasses that close the parameters at one or two levels of inheritance. The job only
 * calls a BurstDiscard method, which Burst strips, so an error log means the job ran as managed
 * code.
 */
using Unity.Burst;
using Unity.Jobs;
using UnityEngine;

public class TwoDeepClassBurstIssue : MonoBehaviour
{
    public abstract class JobRunnerBase
    {
        protected abstract void RunJobInternal();

        public void RunJob()
        {
            RunJobInternal();
        }
    }

    public class JobRunner<T1, T2> : JobRunnerBase where T1 : struct where T2 : struct
    {
        [BurstCompile]
        private struct TestJob : IJob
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
            var jobData = new TestJob();
            var handle = new JobHandle();

            handle = jobData.Schedule(handle);
            // Complete waits for the job, so each RunJob returns only after the job has finished.
            handle.Complete();
        }
    }

    public class JobRunnerInt<T> : JobRunner<T, int> where T : struct
    {
    }

    public class JobRunner2<T1, T2> : JobRunner<T1, T2> where T1 : struct where T2 : struct
    {
    }

    public class JobRunnerTwoDeep : JobRunnerInt<float>
    {
    }

    public class JobRunnerTwoDeep2 : JobRunner2<float, int>
    {
    }

    public class JobRunnerTwoDeep3 : JobRunner<int, int>
    {
    }

    private T CreateRunner<T>() where T : JobRunnerBase
    {
        return (T)System.Activator.CreateInstance(typeof(T));
    }

    void Start()
    {
        // Each runner is created by Activator.CreateInstance. JobRunnerTwoDeep is also built with
        // new in the inner block, so its job runs twice.
        CreateRunner<JobRunnerTwoDeep>().RunJob();
        {
            var runner = new JobRunnerTwoDeep();
            runner.RunJob();

        }
        CreateRunner<JobRunnerTwoDeep2>().RunJob();
        CreateRunner<JobRunnerTwoDeep3>().RunJob();
    }
}
