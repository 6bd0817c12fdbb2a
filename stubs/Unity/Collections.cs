// Stand-in for Unity's Unity.Collections package: NativeArray/NativeList wrap a managed array or
// list (copies share it; Dispose on a field clears IsCreated), FixedString32 holds up to 29 UTF-8
// bytes, UnsafeList allocates real native memory, and the job-safety attributes mark nothing.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace Unity.Collections
{
    public enum Allocator { None, Temp, TempJob, Persistent }

    public enum NativeArrayOptions { UninitializedMemory, ClearMemory }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter)]
    public class ReadOnlyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class NativeDisableParallelForRestrictionAttribute : Attribute { }

    public struct NativeArray<T> where T : struct
    {
        T[] _array;
        /// <summary>
        /// Both the allocator and the options are ignored. The managed array always starts zeroed
        /// and never needs Dispose, whereas Unity allocates from the named allocator and leaves
        /// UninitializedMemory contents unset.
        /// </summary>
        public NativeArray(int length, Allocator allocator, NativeArrayOptions options = NativeArrayOptions.ClearMemory) { _array = new T[length]; }
        public NativeArray(T[] array, Allocator allocator) { _array = (T[])array.Clone(); }
        public bool IsCreated => _array != null;
        public int Length => _array.Length;
        public T this[int index] { get => _array[index]; set => _array[index] = value; }
        /// <summary>
        /// Clears only this copy's reference, so other copies keep reading and writing the same
        /// array. In Unity, safety checks make every copy throw once any one of them is disposed.
        /// </summary>
        public void Dispose() { _array = null; }
    }

    public struct NativeList<T> where T : struct
    {
        List<T> _list;
        public NativeList(Allocator allocator) : this(0, allocator) { }
        public NativeList(int initialCapacity, Allocator allocator) { _list = new List<T>(initialCapacity); }
        public bool IsCreated => _list != null;
        public int Length => _list.Count;
        public T this[int index] { get => _list[index]; set => _list[index] = value; }
        public void Add(T value) => _list.Add(value);
        public void Add(ref T value) => _list.Add(value);
        // The list's items as they are now, for jobs that only read them.
        public static implicit operator NativeArray<T>(NativeList<T> list) => new NativeArray<T>(list._list.ToArray(), Allocator.None);
        public void Clear() => _list.Clear();
        public void RemoveAtSwapBack(int index)
        {
            int last = _list.Count - 1;
            _list[index] = _list[last];
            _list.RemoveAt(last);
        }
        public void Dispose() { _list = null; }
    }

    public struct NativeKeyValueArrays<TKey, TValue> where TKey : struct where TValue : struct
    {
        public NativeArray<TKey> Keys;
        public NativeArray<TValue> Values;
        public NativeKeyValueArrays(int length, Allocator allocator, NativeArrayOptions options)
        {
            Keys = new NativeArray<TKey>(length, allocator, options);
            Values = new NativeArray<TValue>(length, allocator, options);
        }
        public void Dispose()
        {
            Keys.Dispose();
            Values.Dispose();
        }
    }

    public unsafe struct FixedString32
    {
        ushort _length;
        fixed byte _bytes[30];
        public static explicit operator FixedString32(string s)
        {
            byte[] b = Encoding.UTF8.GetBytes(s);
            int n = Math.Min(b.Length, 29);
            while (n < b.Length && (b[n] & 0xC0) == 0x80)
                n--;
            var f = new FixedString32 { _length = (ushort)n };
            for (int i = 0; i < n; i++)
                f._bytes[i] = b[i];
            return f;
        }
        public override string ToString()
        {
            fixed (byte* p = _bytes)
                return Encoding.UTF8.GetString(p, _length);
        }
    }
}

namespace Unity.Collections.LowLevel.Unsafe
{
    public unsafe struct UnsafeList
    {
        public void* Ptr;
        public int Length;
        public int Capacity;
        public static UnsafeList* Create(int sizeOf, int alignOf, int initialCapacity, Allocator allocator)
        {
            var list = (UnsafeList*)NativeMemory.AllocZeroed((nuint)sizeof(UnsafeList));
            list->Ptr = NativeMemory.AlignedAlloc((nuint)(sizeOf * initialCapacity), (nuint)alignOf);
            list->Capacity = initialCapacity;
            return list;
        }
        public static void Destroy(UnsafeList* list)
        {
            NativeMemory.AlignedFree(list->Ptr);
            NativeMemory.Free(list);
        }
    }
}
