// Stand-in for Unity's Unity.Mathematics package: float2/float3, half, quaternion, the math
// functions the scripts call, and Random (a seeded xorshift32 of our own; same seed, same sequence).
#pragma warning disable CS8981
using System;

namespace Unity.Mathematics
{
    /// <summary>
    /// Only these operators exist, whereas Unity's float2 also has component-wise float2
    /// arithmetic, comparisons and swizzles.
    /// </summary>
    public struct float2
    {
        public float x;
        public float y;
        public static readonly float2 zero = default;
        public float2(float x, float y) { this.x = x; this.y = y; }
        public static float2 operator +(float2 a, float2 b) => new float2(a.x + b.x, a.y + b.y);
        public static float2 operator -(float2 a, float2 b) => new float2(a.x - b.x, a.y - b.y);
        public static float2 operator -(float2 a) => new float2(-a.x, -a.y);
        public static float2 operator *(float2 a, float b) => new float2(a.x * b, a.y * b);
        public static float2 operator *(float a, float2 b) => b * a;
        public static float2 operator /(float2 a, float b) => new float2(a.x / b, a.y / b);
        public static implicit operator float2(UnityEngine.Vector2 v) => new float2(v.x, v.y);
        public override string ToString() => $"float2({x}f, {y}f)";
    }

    public struct float3
    {
        public float x;
        public float y;
        public float z;
        public float3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static float3 operator +(float3 a, float3 b) => new float3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static float3 operator *(float3 a, float b) => new float3(a.x * b, a.y * b, a.z * b);
    }

    public struct half
    {
        public ushort value;
        public half(float v) { value = BitConverter.HalfToUInt16Bits((Half)v); }
        public static implicit operator float(half h) => (float)BitConverter.UInt16BitsToHalf(h.value);
    }

    public struct quaternion
    {
        public float3 xyz;
        public float w;
        public static quaternion RotateZ(float angle) => new quaternion { xyz = new float3(0, 0, math.sin(angle * 0.5f)), w = math.cos(angle * 0.5f) };
    }

    public static class math
    {
        public const float EPSILON = 1.1920928955078125e-7f;
        public const float PI = 3.14159265358979323846f;
        public static float sin(float x) => MathF.Sin(x);
        public static float cos(float x) => MathF.Cos(x);
        public static float tan(float x) => MathF.Tan(x);
        public static float atan2(float y, float x) => MathF.Atan2(y, x);
        public static float sqrt(float x) => MathF.Sqrt(x);
        public static float floor(float x) => MathF.Floor(x);
        public static float min(float a, float b) => a < b ? a : b;
        public static float max(float a, float b) => a > b ? a : b;
        public static float clamp(float x, float a, float b) => max(a, min(b, x));
        public static float dot(float2 a, float2 b) => a.x * b.x + a.y * b.y;
        public static float lengthsq(float2 v) => dot(v, v);
        public static float length(float2 v) => sqrt(dot(v, v));
        public static float distancesq(float2 a, float2 b) => lengthsq(b - a);
        public static float distance(float2 a, float2 b) => length(b - a);
        public static float3 cross(float3 a, float3 b) => new float3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        public static float3 mul(quaternion q, float3 v)
        {
            float3 t = cross(q.xyz, v) * 2f;
            return v + t * q.w + cross(q.xyz, t);
        }
    }

    public struct Random
    {
        public uint state;
        public Random(uint seed) { state = seed; }
        uint NextState()
        {
            state ^= state << 13;
            state ^= state >> 17;
            state ^= state << 5;
            return state;
        }
        public int NextInt(int max) => (int)((NextState() * (ulong)max) >> 32);
        public int NextInt(int min, int max) => min + (int)((NextState() * (ulong)(uint)(max - min)) >> 32);
        /// <summary>
        /// Takes the top 24 bits of the new state and scales them into [0, 1). Unity's NextFloat
        /// builds its value from 23 bits, so the same state does not give the same float as in
        /// Unity.
        /// </summary>
        public float NextFloat() => (NextState() >> 8) * (1f / 16777216f);
        public float NextFloat(float max) => NextFloat() * max;
        public float NextFloat(float min, float max) => min + NextFloat() * (max - min);
        public float2 NextFloat2Direction()
        {
            float a = NextFloat() * 2f * math.PI;
            return new float2(math.cos(a), math.sin(a));
        }
    }
}
