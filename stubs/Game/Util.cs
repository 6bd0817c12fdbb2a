// Stand-in for the maker's utility framework (GGUtil and its namespaces) and GGNet's settings:
// tracing to a file, friendly type names, FNV-1a hashing, file IO under Unity's persistent data
// path, command-line arguments, seeded randoms and spinors.
#pragma warning disable CS8981
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Unity.Collections;
using GGUtil.FileIO;
using GGUtil.Hash;

namespace GGUtil
{
    // Writes each traced line to Output/trace.txt under the persistent data path; the first trace
    // to that path starts the file anew, a trace after Close appends.
    public static class Tracer
    {
        private static StreamWriter _writer;
        private static string _path;

        public static void Trace(string message)
        {
            string path = GGFileIO.GetHandle(FileIOLocation.PERSISTENT_DATA_PATH, "Output/trace.txt").path;
            if (_writer == null || path != _path)
            {
                _writer?.Dispose();
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                _writer = new StreamWriter(path, path == _path) { AutoFlush = true };
                _path = path;
            }
            _writer.WriteLine(message);
        }

        public static void Close()
        {
            _writer?.Dispose();
            _writer = null;
        }
    }

    public static class TypeUtil
    {
        // Generic types read as in C#, e.g. LiquidComp<WaterLiquid>.
        public static string GetFriendlyTypeName(this Type type)
        {
            if (!type.IsGenericType)
                return type.Name;
            string name = type.Name.Substring(0, type.Name.IndexOf('`'));
            return $"{name}<{string.Join(", ", type.GetGenericArguments().Select(GetFriendlyTypeName))}>";
        }
    }

    // The player's command line: what the host started it with (EngineHost.SetCommandLineArgs),
    // else the process's own.
    public static class CmdArgs
    {
        internal static string[] args;

        public static bool HasArgument(string argument) => (args ?? Environment.GetCommandLineArgs()).Contains(argument);
    }

    public struct AssetHandle<T>
    {
        public int id;
    }

    public struct AssetEntry<T>
    {
        public T asset;
        public AssetHandle<T> handle;
    }

    // The live assets of a type, in the order they were made; a handle is the asset's place in
    // that order (from 1), so a destroyed asset leaves its handle unused.
    public static class Assets<T> where T : UnityEngine.Object
    {
        private static readonly List<T> _all = new List<T>();

        internal static void Register(T asset) => _all.Add(asset);

        public static AssetEntry<T>[] GetAssets()
        {
            return _all.Select((a, i) => new AssetEntry<T> { asset = a, handle = new AssetHandle<T> { id = i + 1 } }).Where(e => e.asset != null).ToArray();
        }

        public static AssetHandle<T> Get(T asset) => new AssetHandle<T> { id = _all.IndexOf(asset) + 1 };
    }
}

namespace GGUtil.ComponentCollection
{
    public interface IComponentCollection { }
}

namespace GGUtil.Hash
{
    public static class GGHash
    {
        // One FNV-1a step per byte.
        public static uint Combine(uint hash, ReadOnlySpan<byte> bytes)
        {
            foreach (byte b in bytes)
                hash = (hash ^ b) * 16777619;
            return hash;
        }

        public static uint CalculateChecksum(NativeArray<uint> values)
        {
            uint hash = 2166136261;
            for (int i = 0; i < values.Length; i++)
                hash = Combine(hash, BitConverter.GetBytes(values[i]));
            return hash;
        }
    }
}

namespace GGUtil.FileIO
{
    public enum FileIOLocation { PERSISTENT_DATA_PATH }

    public struct FileHandle
    {
        public string path;
    }

    public static class GGFileIO
    {
        public static FileHandle GetHandle(FileIOLocation location, string relativePath)
        {
            return new FileHandle { path = Path.Combine(UnityEngine.Application.persistentDataPath, relativePath) };
        }

        public static byte[] ReadFile(FileHandle handle) => File.Exists(handle.path) ? File.ReadAllBytes(handle.path) : null;

        public static void WriteFile(FileHandle handle, byte[] data)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(handle.path));
            File.WriteAllBytes(handle.path, data);
        }
    }
}

namespace GGUtil.Math
{
    // A generator seeded by the FNV-1a hash of the given values (never seed 0): the same values
    // give the same sequence.
    public static class MathUtil
    {
        public static Unity.Mathematics.Random GetRandom(int a) => Seeded((uint)a);
        public static Unity.Mathematics.Random GetRandom(int a, int b) => Seeded((uint)a, (uint)b);
        public static Unity.Mathematics.Random GetRandom(int a, uint b) => Seeded((uint)a, b);
        public static Unity.Mathematics.Random GetRandom(int a, uint b, int c) => Seeded((uint)a, b, (uint)c);
        public static Unity.Mathematics.Random GetRandom(uint a, int b, int c) => Seeded(a, (uint)b, (uint)c);

        public static uint GetRandomSeed(long frame) => Hash(BitConverter.GetBytes(frame));

        private static Unity.Mathematics.Random Seeded(params uint[] values)
        {
            uint seed = Hash(values.SelectMany(v => BitConverter.GetBytes(v)).ToArray());
            return new Unity.Mathematics.Random(seed == 0 ? 1u : seed);
        }

        private static uint Hash(byte[] bytes) => GGHash.Combine(2166136261, bytes);
    }

    // A 2D rotation as the cosine and sine of half its angle.
    public struct spinor
    {
        public float real;
        public float complex;

        public static spinor FromDegrees(float degrees)
        {
            float half = degrees * Unity.Mathematics.math.PI / 360f;
            return new spinor { real = Unity.Mathematics.math.cos(half), complex = Unity.Mathematics.math.sin(half) };
        }
    }
}

namespace GGNet
{
    public struct NetworkSettings
    {
        public int framesPerSecond;

        public static NetworkSettings defaultSettings => new NetworkSettings { framesPerSecond = 60 };
    }
}
