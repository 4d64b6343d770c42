// Stand-in for Unity.Jobs, Unity.Collections and Unity.Burst (plain: a scheduled job runs at once on the calling thread).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Unity.Burst
{
    /// <summary>
    /// BurstCompile changes nothing here, so marked code runs as ordinary managed code. ReadOnly
    /// and WriteOnly are never enforced, whereas Unity's safety checks reject writes to a read-only
    /// container.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Assembly)]
    public class BurstCompileAttribute : Attribute { }
}

namespace Unity.Collections
{
    public enum Allocator { Invalid, None, Temp, TempJob, Persistent }
    public enum NativeArrayOptions { UninitializedMemory, ClearMemory }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter)]
    public sealed class ReadOnlyAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter)]
    public sealed class WriteOnlyAttribute : Attribute { }

    // A fixed-length array whose copies share one store, as the job structs expect.
    public struct NativeArray<T> : IDisposable, IEnumerable<T> where T : struct
    {
        T[] m_Buffer;
        /// <summary>
        /// Allocator and options are ignored, and the memory is always zeroed, even with
        /// UninitializedMemory, where Unity leaves the contents undefined.
        /// </summary>
        public NativeArray(int length, Allocator allocator, NativeArrayOptions options = NativeArrayOptions.ClearMemory) { m_Buffer = new T[length]; }
        public NativeArray(T[] array, Allocator allocator) { m_Buffer = (T[])array.Clone(); }
        public T this[int index] { get => m_Buffer[index]; set => m_Buffer[index] = value; }
        public int Length => m_Buffer == null ? 0 : m_Buffer.Length;
        public bool IsCreated => m_Buffer != null;
        public void Dispose()
        {
            if (m_Buffer == null) throw new ObjectDisposedException("The NativeArray has been deallocated, it is not allowed to access it");
            m_Buffer = null;
        }
        public T[] ToArray() => (T[])m_Buffer.Clone();
        public void CopyFrom(T[] array) => Array.Copy(array, m_Buffer, Length);
        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)m_Buffer).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Unity.Jobs
{
    public interface IJob { void Execute(); }
    public interface IJobParallelFor { void Execute(int index); }

    // Every job is done by the time Schedule returns.
    public struct JobHandle
    {
        public bool IsCompleted => true;
        public void Complete() { }
    }

    public static class IJobExtensions
    {
        public static JobHandle Schedule<T>(this T jobData, JobHandle dependsOn = default) where T : struct, IJob { jobData.Execute(); return default; }
        public static void Run<T>(this T jobData) where T : struct, IJob => jobData.Execute();
    }

    public static class IJobParallelForExtensions
    {
        public static JobHandle Schedule<T>(this T jobData, int arrayLength, int innerloopBatchCount, JobHandle dependsOn = default) where T : struct, IJobParallelFor
        {
            for (int i = 0; i < arrayLength; i++) jobData.Execute(i);
            return default;
        }
        public static void Run<T>(this T jobData, int arrayLength) where T : struct, IJobParallelFor { for (int i = 0; i < arrayLength; i++) jobData.Execute(i); }
    }
}
