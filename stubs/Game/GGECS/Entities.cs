// Stand-in for the maker's ECS core (GGECS): entities, component storage, archetypes, chunks and
// queries. Components are kept per type in entity order; a chunk is the group of entities that
// share one set of component types.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Unity.Collections;
using GGUtil;

namespace GGECS
{
    public struct ECSEntity : IEquatable<ECSEntity>
    {
        public int index;
        public int version;

        public static readonly ECSEntity Null = default;

        public bool Equals(ECSEntity other) => index == other.index && version == other.version;
        public override bool Equals(object obj) => obj is ECSEntity e && Equals(e);
        public override int GetHashCode() => index * 397 ^ version;
        public static bool operator ==(ECSEntity a, ECSEntity b) => a.Equals(b);
        public static bool operator !=(ECSEntity a, ECSEntity b) => !a.Equals(b);
        public override string ToString() => $"Entity({index}:{version})";
    }

    public struct ECSComponentId
    {
        public int index;
        public Type type => TypeManager.GetType(index);

        public static ECSComponentId GetIdFromIndex(int index) => new ECSComponentId { index = index };
        public static ECSComponentId Get(Type type) => new ECSComponentId { index = TypeManager.GetIndex(type) };
    }

    /// <summary>
    /// Gives each component type an index the first time it is seen.
    /// </summary>
    public static class TypeManager
    {
        private static readonly List<Type> _types = new List<Type>();
        private static readonly Dictionary<Type, int> _indices = new Dictionary<Type, int>();

        public static int numOfTypes => _types.Count;

        public static int GetIndex(Type type)
        {
            if (!_indices.TryGetValue(type, out int index))
            {
                index = _types.Count;
                _types.Add(type);
                _indices[type] = index;
            }
            return index;
        }

        public static Type GetType(int index) => _types[index];

        /// <summary>
        /// Gives the pinned types the lowest indices, in order; the others follow as they are seen.
        /// </summary>
        public static void Pin(List<Type> pinned)
        {
            var others = _types.Except(pinned).ToList();
            _types.Clear();
            _indices.Clear();
            foreach (var type in pinned.Concat(others))
                GetIndex(type);
        }
    }

    public enum CompAccess { ReadOnly, ReadWrite, Exclude }

    public struct CompType
    {
        public Type type;
        public CompAccess access;

        public static CompType ReadOnly<T>() => new CompType { type = typeof(T), access = CompAccess.ReadOnly };
        public static CompType ReadWrite<T>() => new CompType { type = typeof(T), access = CompAccess.ReadWrite };
        public static CompType Exclude<T>() => new CompType { type = typeof(T), access = CompAccess.Exclude };
    }

    public struct ComponentMask
    {
        private HashSet<Type> _types;

        public ComponentMask(IEnumerable<Type> types) { _types = new HashSet<Type>(types); }
        public bool HasComponent(ECSComponentId id) => _types.Contains(id.type);
        public void Dispose() { _types = null; }
    }

    public struct EntityArchetypeDesc
    {
        public Type[] types;

        public EntityArchetypeDesc(params Type[] types) { this.types = types; }
    }

    public struct EntityArchetype
    {
        public Type[] types;
    }

    public struct ArchetypeChunk
    {
        public Type[] types;
        public int entityCount;

        public ComponentMask CreateCompMask(Allocator allocator) => new ComponentMask(types);
    }

    internal interface IComponentStore
    {
        Type type { get; }
        bool Has(int entity);
        void SetBoxed(int entity, object value);
        void Remove(int entity);
        uint Checksum();
    }

    internal class ComponentStore<T> : IComponentStore where T : struct
    {
        public readonly SortedDictionary<int, T> values = new SortedDictionary<int, T>();

        public Type type => typeof(T);
        public bool Has(int entity) => values.ContainsKey(entity);
        public void SetBoxed(int entity, object value) => values[entity] = (T)value;
        public void Remove(int entity) => values.Remove(entity);

        // Hashes each component's bytes in entity order.
        public uint Checksum()
        {
            uint hash = 2166136261;
            foreach (var pair in values)
            {
                T value = pair.Value;
                var bytes = MemoryMarshal.AsBytes(MemoryMarshal.CreateReadOnlySpan(ref value, 1));
                hash = GGUtil.Hash.GGHash.Combine(hash, bytes);
            }
            return hash;
        }
    }

    public class EntityManager
    {
        private readonly List<int> _versions = new List<int>();
        private readonly SortedDictionary<int, HashSet<Type>> _alive = new SortedDictionary<int, HashSet<Type>>();
        private readonly Stack<int> _free = new Stack<int>();
        private readonly Dictionary<Type, IComponentStore> _stores = new Dictionary<Type, IComponentStore>();
        private readonly Dictionary<Type, (ECSEntity entity, bool added)> _pending = new Dictionary<Type, (ECSEntity, bool)>();

        internal readonly List<ECSEntity> created = new List<ECSEntity>();
        internal readonly List<ECSEntity> destroyed = new List<ECSEntity>();

        public uint worldVersion { get; internal set; } = 1;

        public int entityCount => _alive.Count;

        public ECSEntity ReserveEntity()
        {
            int index = _free.Count > 0 ? _free.Pop() : _versions.Count;
            if (index == _versions.Count)
                _versions.Add(1);
            return new ECSEntity { index = index, version = _versions[index] };
        }

        public ECSEntity CreateEntity(params Type[] types)
        {
            return CreateReserved(ReserveEntity(), types);
        }

        public ECSEntity CreateEntity(EntityArchetype archetype) => CreateEntity(archetype.types);

        internal ECSEntity CreateReserved(ECSEntity entity, IEnumerable<Type> types)
        {
            _alive[entity.index] = new HashSet<Type>();
            created.Add(entity);
            foreach (var type in types)
                AddComponentBoxed(entity, type, Activator.CreateInstance(type));
            return entity;
        }

        public bool Exists(ECSEntity entity)
        {
            return entity.index >= 0 && entity.index < _versions.Count && _versions[entity.index] == entity.version && _alive.ContainsKey(entity.index);
        }

        public void DestroyEntity(ECSEntity entity)
        {
            if (!Exists(entity))
                return;
            foreach (var type in _alive[entity.index])
                _stores[type].Remove(entity.index);
            _alive.Remove(entity.index);
            _versions[entity.index]++;
            _free.Push(entity.index);
            destroyed.Add(entity);
        }

        private IComponentStore GetStore(Type type)
        {
            if (!_stores.TryGetValue(type, out var store))
            {
                TypeManager.GetIndex(type);
                store = (IComponentStore)Activator.CreateInstance(typeof(ComponentStore<>).MakeGenericType(type));
                _stores[type] = store;
            }
            return store;
        }

        private ComponentStore<T> GetStore<T>() where T : struct => (ComponentStore<T>)GetStore(typeof(T));

        public void AddComponentBoxed(ECSEntity entity, Type type, object value)
        {
            if (!Exists(entity))
                return;
            _alive[entity.index].Add(type);
            GetStore(type).SetBoxed(entity.index, value);
        }

        public void AddComponent<T>(ECSEntity entity, T value) where T : struct => AddComponentBoxed(entity, typeof(T), value);

        public void SetComponent<T>(ECSEntity entity, T value) where T : struct
        {
            if (HasComponent<T>(entity))
                GetStore<T>().values[entity.index] = value;
        }

        public void RemoveComponent<T>(ECSEntity entity) where T : struct
        {
            if (!HasComponent<T>(entity))
                return;
            _alive[entity.index].Remove(typeof(T));
            GetStore<T>().Remove(entity.index);
        }

        public bool HasComponent<T>(ECSEntity entity) where T : struct => HasComponent(entity, typeof(T));

        public bool HasComponent(ECSEntity entity, Type type) => Exists(entity) && _alive[entity.index].Contains(type);

        public T GetComponent<T>(ECSEntity entity) where T : struct
        {
            return HasComponent<T>(entity) ? GetStore<T>().values[entity.index] : default;
        }

        public bool TryGetComponent<T>(ECSEntity entity, out T value) where T : struct
        {
            value = GetComponent<T>(entity);
            return HasComponent<T>(entity);
        }

        public EntityArchetype GetArchetype(EntityArchetypeDesc desc) => new EntityArchetype { types = desc.types };

        public DefaultEntityQuery CreateDefaultEntityQuery(params CompType[] types) => new DefaultEntityQuery(this, types);

        internal uint GetChecksum(Type type) => GetStore(type).Checksum();

        internal ECSEntity EntityAt(int index) => new ECSEntity { index = index, version = _versions[index] };

        internal List<ECSEntity> GetEntities(CompType[] types)
        {
            var result = new List<ECSEntity>();
            foreach (var pair in _alive)
            {
                bool match = true;
                foreach (var t in types)
                    if (pair.Value.Contains(t.type) == (t.access == CompAccess.Exclude))
                        match = false;
                if (match)
                    result.Add(EntityAt(pair.Key));
            }
            return result;
        }

        internal IEnumerable<Type> GetTypes(ECSEntity entity) => _alive[entity.index];
    }

    public class EntityQueryBase
    {
        protected readonly EntityManager _entityManager;
        internal readonly CompType[] types;

        public EntityQueryBase(EntityManager entityManager, CompType[] types)
        {
            _entityManager = entityManager;
            this.types = types;
        }

        internal EntityManager entityManager => _entityManager;
        internal List<ECSEntity> GetEntities() => _entityManager.GetEntities(types);

        public NativeArray<ECSEntity> GetEntitiesArray(Allocator allocator) => new NativeArray<ECSEntity>(GetEntities().ToArray(), allocator);

        public NativeArray<ArchetypeChunk> GetChunkArray()
        {
            var chunks = GetEntities()
                .GroupBy(e => string.Join(",", _entityManager.GetTypes(e).Select(t => TypeManager.GetIndex(t)).OrderBy(i => i)))
                .Select(g => new ArchetypeChunk { types = _entityManager.GetTypes(g.First()).ToArray(), entityCount = g.Count() });
            return new NativeArray<ArchetypeChunk>(chunks.ToArray(), Allocator.Temp);
        }
    }

    public class DefaultEntityQuery : EntityQueryBase
    {
        public DefaultEntityQuery(EntityManager entityManager, CompType[] types) : base(entityManager, types) { }
    }

    public struct ComponentFromEntity<T> where T : struct
    {
        internal EntityManager entityManager;

        public T GetComponent(ECSEntity entity) => entityManager.GetComponent<T>(entity);
    }

    public static class ECSUtil
    {
        public static void LogComponentsThatContainType(Type type)
        {
            for (int i = 0; i < TypeManager.numOfTypes; i++)
            {
                var compType = TypeManager.GetType(i);
                if (compType.GetFields().Any(f => f.FieldType == type))
                    UnityEngine.Debug.Log(compType.GetFriendlyTypeName());
            }
        }
    }
}
