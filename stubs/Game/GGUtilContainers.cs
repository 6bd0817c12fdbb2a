// Stand-in for the maker's framework GGUtil.Containers: NativeItem holds one value shared by its
// copies (as a native container does); Randomize shuffles a list with the given generator.
using Unity.Collections;

namespace GGUtil.Containers
{
    public struct NativeItem<T> where T : struct
    {
        T[] _value;
        public NativeItem(Allocator allocator) { _value = new T[1]; }
        public void SetValue(T value) => _value[0] = value;
        public T GetValue() => _value[0];
    }

    public static class NativeContainerExtensions
    {
        public static void Randomize<T>(this NativeList<T> list, Unity.Mathematics.Random random) where T : struct
        {
            for (int i = list.Length - 1; i > 0; i--)
            {
                int j = random.NextInt(i + 1);
                T t = list[i];
                list[i] = list[j];
                list[j] = t;
            }
        }
    }
}
