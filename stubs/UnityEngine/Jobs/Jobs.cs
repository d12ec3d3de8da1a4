// Stand-in for Unity.Jobs: a parallel-for job runs all its indices on the calling thread when it is
// scheduled, so its handle is already complete.
namespace Unity.Jobs
{
    public interface IJobParallelFor
    {
        void Execute(int index);
    }

    public struct JobHandle
    {
        public bool IsCompleted => true;
        public void Complete() { }
    }

    public static class IJobParallelForExtensions
    {
        public static JobHandle Schedule<T>(this T jobData, int arrayLength, int innerloopBatchCount, JobHandle dependsOn = default)
            where T : struct, IJobParallelFor
        {
            for (var i = 0; i < arrayLength; i++) jobData.Execute(i);
            return default;
        }
    }
}
