// Stand-in for Unity's Unity.Jobs: a job runs when it is scheduled (its dependency has already run),
// on the calling thread, so a handle is always complete. A parallel-for runs its indices in order.
using Unity.Collections;

namespace Unity.Jobs
{
    public interface IJob
    {
        void Execute();
    }

    public interface IJobParallelFor
    {
        void Execute(int index);
    }

    public interface IJobParallelForDefer
    {
        void Execute(int index);
    }

    public struct JobHandle
    {
        public bool IsCompleted => true;
        public void Complete() { }
        public static JobHandle CombineDependencies(JobHandle a, JobHandle b) => default;
        public static JobHandle CombineDependencies(JobHandle a, JobHandle b, JobHandle c) => default;
        public static JobHandle CombineDependencies(NativeArray<JobHandle> handles) => default;
    }

    public static class IJobExtensions
    {
        public static JobHandle Schedule<T>(this T job, JobHandle dependsOn = default) where T : struct, IJob
        {
            job.Execute();
            return default;
        }

        public static void Run<T>(this T job) where T : struct, IJob => job.Execute();
    }

    public static class IJobParallelForExtensions
    {
        /// <summary>
        /// innerloopBatchCount is ignored here. Unity hands batches of that many indices to worker
        /// threads, which may run them concurrently and in any order.
        /// </summary>
        public static JobHandle Schedule<T>(this T job, int arrayLength, int innerloopBatchCount, JobHandle dependsOn = default) where T : struct, IJobParallelFor
        {
            job.Run(arrayLength);
            return default;
        }

        public static void Run<T>(this T job, int arrayLength) where T : struct, IJobParallelFor
        {
            for (int i = 0; i < arrayLength; i++)
                job.Execute(i);
        }
    }

    public static class IJobParallelForDeferExtensions
    {
        public static JobHandle Schedule<T, U>(this T job, NativeList<U> list, int innerloopBatchCount, JobHandle dependsOn = default) where T : struct, IJobParallelForDefer where U : struct
        {
            for (int i = 0; i < list.Length; i++)
                job.Execute(i);
            return default;
        }
    }
}
