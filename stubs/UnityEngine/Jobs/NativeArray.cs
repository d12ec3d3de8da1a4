// Stand-in for Unity.Collections: NativeArray over a managed array (copies of the struct share it,
// as a job's copy shares its native memory), the allocator labels and the job-safety attribute.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Unity.Collections
{
    public enum Allocator { Invalid, None, Temp, TempJob, Persistent }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class NativeDisableParallelForRestrictionAttribute : Attribute { }

    public struct NativeArray<T> : IDisposable, IEnumerable<T> where T : struct
    {
        private T[] _array;

        public NativeArray(int length, Allocator allocator) { _array = new T[length]; }
        public NativeArray(T[] array, Allocator allocator) { _array = (T[])array.Clone(); }

        public int Length => _array?.Length ?? 0;
        public bool IsCreated => _array != null;

        public T this[int index]
        {
            get => _array[index];
            set => _array[index] = value;
        }

        public T[] ToArray() => (T[])_array.Clone();
        public void Dispose() => _array = null;

        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)(_array ?? Array.Empty<T>())).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
