// Stand-in for the maker's ECS systems (GGECS): the ECS world, system base classes, for-each and
// trigger jobs, command buffers, transactions, and the per-world buffers, helpers and external
// data that systems ask for. Jobs run when scheduled, on the calling thread.
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Collections;
using Unity.Jobs;
using GGECS.Systems;
using GGECS.Triggers;
using GGUtil.ComponentCollection;

namespace GGECS
{
    /// <summary>
    /// A buffer, helper or external data value that each ECS world creates once, on first request.
    /// </summary>
    public interface IWorldShared
    {
        void Init(ECSWorld world);
    }

    public class ExternalDataDepManager
    {
        public JobHandle GetDependency<T>(bool readOnly) => default;
        public void AddDependency<T>(JobHandle handle, bool readOnly) { }
    }

    public class ECSWorld
    {
        public readonly EntityManager entityManager = new EntityManager();
        public readonly ExternalDataDepManager externalDataDepManager = new ExternalDataDepManager();
        public GameWorld gameWorld;
        internal readonly List<ECSSystemBase> systems = new List<ECSSystemBase>();
        internal readonly List<Action> playbacks = new List<Action>();
        private readonly Dictionary<Type, object> _shared = new Dictionary<Type, object>();

        public T GetSystem<T>() where T : class => systems.OfType<T>().FirstOrDefault();

        public T GetShared<T>() where T : struct
        {
            if (!_shared.TryGetValue(typeof(T), out var value))
            {
                value = new T();
                (value as IWorldShared)?.Init(this);
                _shared[typeof(T)] = value;
            }
            return (T)value;
        }

        internal T CreateSystem<T>() where T : ECSSystemBase, new()
        {
            var system = new T { world = this, systemId = systems.Count + 1 };
            systems.Add(system);
            system.Create();
            return system;
        }

        /// <summary>
        /// Plays back the command buffers, the fixed point at the end of each world update.
        /// </summary>
        public void Playback()
        {
            foreach (var playback in playbacks)
                playback();
        }
    }

    public abstract class ECSSystemBase
    {
        public ECSWorld world { get; internal set; }
        public EntityManager entityManager => world.entityManager;
        public int systemId { get; internal set; }

        internal virtual void Create() => OnCreate();
        internal void Start() => OnStart();
        internal void Destroy() => OnDestroy();
        internal abstract void Update();

        protected virtual void OnCreate() { }
        protected virtual void OnStart() { }
        protected virtual void OnDestroy() { }

        protected DefaultEntityQuery CreateDefaultEntityQuery(params CompType[] types) => entityManager.CreateDefaultEntityQuery(types);
        internal DefaultEntityQuery CreateQuery(CompType[] types) => CreateDefaultEntityQuery(types);

        // Declarations of what a system touches; nothing here needs them recorded.
        protected void UsesBuffer<T>() { }
        protected void UsesTrigger<T>() { }
        protected void UsesHelper<T>() { }
        protected void UsesExternalData<T>(bool readOnly) { }
        protected void UsesWorldTransaction() { }
        protected void UsesComponentCollection(params CompType[] types) { }
        protected void AddUsesComponents(params CompType[] types) { }

        public T GetBuffer<T>() where T : struct => world.GetShared<T>();
        public T GetHelper<T>() where T : struct => world.GetShared<T>();
        public T GetExternalData<T>(bool readOnly) where T : struct => world.GetShared<T>();
        public T GetCacheableExternalData<T>(bool readOnly) where T : struct => world.GetShared<T>();
        public TriggerCommandBuffer<T> GetTriggerBuffer<T>() where T : struct, IECSTrigger => world.GetShared<TriggerCommandBuffer<T>>();
        public EntityManagerTransaction GetWorldTransaction() => new EntityManagerTransaction { entityManager = entityManager };
        public UnsafeComponentCollection GetComponentCollection() => new UnsafeComponentCollection { entityManager = entityManager };
        public ComponentFromEntity<T> GetComponentFromEntity<T>(bool readOnly) where T : struct => new ComponentFromEntity<T> { entityManager = entityManager };

        public TBuffer GetCacheableBuffer<TBuffer, TSystem>(out TSystem system) where TBuffer : struct where TSystem : class
        {
            system = world.GetSystem<TSystem>();
            return GetBuffer<TBuffer>();
        }

        public TriggerCommandBuffer<T> GetCacheableTriggerBuffer<T, TSystem>(out TSystem system) where T : struct, IECSTrigger where TSystem : class
        {
            system = world.GetSystem<TSystem>();
            return GetTriggerBuffer<T>();
        }

        public void UpdateBuffer<TBuffer, TSystem>(TSystem system, ref TBuffer buffer) where TBuffer : struct
        {
            buffer = GetBuffer<TBuffer>();
        }

        public THelper GetCacheableHelperAndBuilder<THelper, TBuilder>(ref TBuilder builder) where THelper : struct where TBuilder : class, new()
        {
            builder ??= new TBuilder();
            return GetHelper<THelper>();
        }

        protected void UpdateHelper<THelper, TBuilder>(ref TBuilder builder, ref THelper helper) where THelper : struct
        {
            helper = GetHelper<THelper>();
        }

        public EventCommandBuffer<T> GetCacheableEventBuffer<T>(out EventHandler<T> handler) where T : struct
        {
            handler = new EventHandler<T> { world = world };
            return world.GetShared<EventCommandBuffer<T>>();
        }
    }

    public abstract class JobComponentSystemWithData<TData> : JobComponentSystem where TData : GameData
    {
        protected TData data => GameDataCache.GetGameData<TData>(this);
    }

    public abstract class JobTriggerSystem<T> : JobComponentSystem where T : struct, IECSTrigger
    {
        protected sealed override void OnCreate() => OnCreateTriggerSystem();
        protected virtual void OnCreateTriggerSystem() { }
        protected abstract JobHandle OnHandleTriggers(TriggerList<T> triggerList, JobHandle handle);

        protected override JobHandle OnUpdate(JobHandle handle)
        {
            return OnHandleTriggers(GetTriggerBuffer<T>().queue.Take(), handle);
        }
    }

    public abstract class JobTriggerSystemWithData<T, TData> : JobTriggerSystem<T> where T : struct, IECSTrigger where TData : GameData
    {
        protected TData data => GameDataCache.GetGameData<TData>(this);
    }

    public abstract class PresentationSystemBase : ECSSystemBase
    {
        protected virtual JobHandle OnUpdatePhaseJob(JobHandle handle) => handle;
        protected virtual void OnUpdatePhaseMain() { }
        protected virtual void OnFocusLost() { }

        internal override void Update()
        {
            OnUpdatePhaseJob(default).Complete();
            OnUpdatePhaseMain();
        }

        internal void FocusLost() => OnFocusLost();
    }

    public abstract class PresentationJobComponentSystemWithData<TData> : PresentationSystemBase where TData : GameData
    {
        protected TData data => GameDataCache.GetGameData<TData>(this);
    }

    public class PredictableEntityQuery
    {
        private readonly DefaultEntityQuery _query;

        public PredictableEntityQuery(ECSSystemBase system, params CompType[] types) { _query = system.CreateQuery(types); }

        public DefaultEntityQuery GetQuery() => _query;
    }

    public struct UnsafeComponentCollection : IComponentCollection
    {
        internal EntityManager entityManager;

        public T Get<T>(ECSEntity entity) where T : struct => entityManager.GetComponent<T>(entity);
        public bool Has<T>(ECSEntity entity) where T : struct => entityManager.HasComponent<T>(entity);
        public void Set<T>(ECSEntity entity, T value) where T : struct => entityManager.SetComponent(entity, value);
    }

    public struct EntityManagerTransaction
    {
        internal EntityManager entityManager;

        public ECSEntity CreateEntity(EntityArchetype archetype) => entityManager.CreateEntity(archetype);
        public ECSEntity CreateEntity(UnsafeCreateEntityDesc desc) => desc.Create(entityManager, entityManager.ReserveEntity());
        public void SetComponent<T>(ECSEntity entity, T value) where T : struct => entityManager.SetComponent(entity, value);
        public void AddSharedComponent<T>(ECSEntity entity, T value) where T : struct => entityManager.AddComponent(entity, value);
    }

    public struct EventCommandBuffer<T> : IWorldShared where T : struct
    {
        public List<T> events;

        public void Init(ECSWorld world) { events = new List<T>(); }
        public void Enqueue(T ev) => events.Add(ev);
    }

    public class EventHandler<T> where T : struct
    {
        internal ECSWorld world;

        public void UpdateEventBuffer(ref EventCommandBuffer<T> buffer) => buffer = world.GetShared<EventCommandBuffer<T>>();
    }

    public static class EventUtil
    {
        public static EventCommandBuffer<T> GetEventBuffer<T>(ECSSystemBase system) where T : struct => system.world.GetShared<EventCommandBuffer<T>>();
    }

    public interface IJobForEach { void Execute(ECSEntity entity, int index); }
    public interface IJobForEach0<T1> { void Execute(ECSEntity entity, int index, T1 c1); }
    public interface IJobForEach1<T1> { void Execute(ECSEntity entity, int index, ref T1 c1); }
    public interface IJobForEach1<T1, T2, T3, T4> { void Execute(ECSEntity entity, int index, ref T1 c1, T2 c2, T3 c3, T4 c4); }

    /// <summary>
    /// Runs a for-each job over the query's entities in entity order, writing back what it changes.
    /// </summary>
    public static class ForEachScheduler
    {
        public static JobHandle Schedule<TJob>(ref TJob job, EntityQueryBase query, JobHandle handle) where TJob : struct, IJobForEach
        {
            var entities = query.GetEntities();
            for (int i = 0; i < entities.Count; i++)
                job.Execute(entities[i], i);
            return handle;
        }

        public static JobHandle Schedule0<TJob, T1>(ref TJob job, EntityQueryBase query, JobHandle handle) where TJob : struct, IJobForEach0<T1> where T1 : struct
        {
            var em = query.entityManager;
            var entities = query.GetEntities();
            for (int i = 0; i < entities.Count; i++)
                job.Execute(entities[i], i, em.GetComponent<T1>(entities[i]));
            return handle;
        }

        public static JobHandle Schedule1<TJob, T1>(ref TJob job, EntityQueryBase query, JobHandle handle) where TJob : struct, IJobForEach1<T1> where T1 : struct
        {
            var em = query.entityManager;
            var entities = query.GetEntities();
            for (int i = 0; i < entities.Count; i++)
            {
                var c1 = em.GetComponent<T1>(entities[i]);
                job.Execute(entities[i], i, ref c1);
                em.SetComponent(entities[i], c1);
            }
            return handle;
        }

        public struct JobStruct1<TJob, T1, T2, T3, T4>
        {
            public struct Data
            {
                public TJob job;
            }
        }

        public static JobStruct1<TJob, T1, T2, T3, T4>.Data GetSingleJobData1<TJob, T1, T2, T3, T4>(TJob job, EntityQueryBase query)
        {
            return new JobStruct1<TJob, T1, T2, T3, T4>.Data { job = job };
        }

        public static JobHandle ScheduleSingleFast1<TJob, T1, T2, T3, T4>(ref JobStruct1<TJob, T1, T2, T3, T4>.Data data, EntityQueryBase query, JobHandle handle)
            where TJob : struct, IJobForEach1<T1, T2, T3, T4> where T1 : struct where T2 : struct where T3 : struct where T4 : struct
        {
            var em = query.entityManager;
            var entities = query.GetEntities();
            for (int i = 0; i < entities.Count; i++)
            {
                var e = entities[i];
                var c1 = em.GetComponent<T1>(e);
                data.job.Execute(e, i, ref c1, em.GetComponent<T2>(e), em.GetComponent<T3>(e), em.GetComponent<T4>(e));
                em.SetComponent(e, c1);
            }
            return handle;
        }
    }
}

namespace GGECS.Triggers
{
    public interface IECSTrigger { }

    public class TriggerQueue<T> where T : struct
    {
        private readonly List<(ECSEntity entity, T trigger, int sortIndex)> _items = new List<(ECSEntity, T, int)>();
        internal EntityManager entityManager;

        public void Add(ECSEntity entity, T trigger, int sortIndex) => _items.Add((entity, trigger, sortIndex));

        /// <summary>
        /// Hands over the queued triggers in sort-index order and empties the queue.
        /// </summary>
        public TriggerList<T> Take()
        {
            var list = new TriggerList<T> { items = _items.OrderBy(t => t.sortIndex).ToList(), entityManager = entityManager };
            _items.Clear();
            return list;
        }
    }

    public struct TriggerCommandBuffer<T> : IWorldShared where T : struct
    {
        internal TriggerQueue<T> queue;

        public void Init(ECSWorld world) { queue = new TriggerQueue<T> { entityManager = world.entityManager }; }
        public void EnqueueTrigger(ECSEntity entity, T trigger, int sortIndex) => queue.Add(entity, trigger, sortIndex);
    }

    public struct TriggerList<T> where T : struct
    {
        internal List<(ECSEntity entity, T trigger, int sortIndex)> items;
        internal EntityManager entityManager;

        public int Length => items.Count;
    }

    public interface ITriggerJob1<TTrigger, T1, T2> { void Execute(ECSEntity entity, int index, TTrigger trigger, ref T1 c1, T2 c2); }
    public interface ITriggerJob1<TTrigger, T1, T2, T3> { void Execute(ECSEntity entity, int index, TTrigger trigger, ref T1 c1, T2 c2, T3 c3); }

    /// <summary>
    /// Runs a trigger job once per trigger whose entity still holds the job's components.
    /// </summary>
    public static class TriggerJobScheduler
    {
        public static JobHandle Schedule1<TJob, TTrigger, T1, T2>(ref TJob job, TriggerList<TTrigger> triggers, JobHandle handle)
            where TJob : struct, ITriggerJob1<TTrigger, T1, T2> where TTrigger : struct where T1 : struct where T2 : struct
        {
            var em = triggers.entityManager;
            for (int i = 0; i < triggers.Length; i++)
            {
                var (e, trigger, _) = triggers.items[i];
                if (!em.HasComponent<T1>(e) || !em.HasComponent<T2>(e))
                    continue;
                var c1 = em.GetComponent<T1>(e);
                job.Execute(e, i, trigger, ref c1, em.GetComponent<T2>(e));
                em.SetComponent(e, c1);
            }
            return handle;
        }

        public static JobHandle Schedule1<TJob, TTrigger, T1, T2, T3>(ref TJob job, TriggerList<TTrigger> triggers, JobHandle handle)
            where TJob : struct, ITriggerJob1<TTrigger, T1, T2, T3> where TTrigger : struct where T1 : struct where T2 : struct where T3 : struct
        {
            var em = triggers.entityManager;
            for (int i = 0; i < triggers.Length; i++)
            {
                var (e, trigger, _) = triggers.items[i];
                if (!em.HasComponent<T1>(e) || !em.HasComponent<T2>(e) || !em.HasComponent<T3>(e))
                    continue;
                var c1 = em.GetComponent<T1>(e);
                job.Execute(e, i, trigger, ref c1, em.GetComponent<T2>(e), em.GetComponent<T3>(e));
                em.SetComponent(e, c1);
            }
            return handle;
        }
    }
}

namespace GGECS.Systems
{
    public abstract class JobComponentSystem : ECSSystemBase
    {
        private bool _built;

        protected abstract JobHandle OnUpdate(JobHandle handle);

        /// <summary>
        /// Builds a job that the system caches; called once, before the first update.
        /// </summary>
        protected virtual void BuildCachedJob() { }

        internal override void Update()
        {
            if (!_built)
                BuildCachedJob();
            _built = true;
            OnUpdate(default).Complete();
        }
    }

    public abstract class ComponentSystem : ECSSystemBase
    {
        protected virtual void OnUpdate() { }

        internal override void Update() => OnUpdate();
    }

    /// <summary>
    /// Records entity changes and plays them back, in sort-index order, at the end of the world update.
    /// </summary>
    public struct EntityCommandBuffer : IWorldShared
    {
        private List<(int sortIndex, Action action)> _commands;
        private EntityManager _entityManager;

        public void Init(ECSWorld world)
        {
            var commands = _commands = new List<(int, Action)>();
            _entityManager = world.entityManager;
            world.playbacks.Add(() =>
            {
                foreach (var command in commands.OrderBy(c => c.Item1).ToList())
                    command.Item2();
                commands.Clear();
            });
        }

        public ECSEntity EnqueueCreateEntity(NativeCreateEntityDesc desc, int sortIndex, uint worldVersion)
        {
            var em = _entityManager;
            var entity = em.ReserveEntity();
            var copy = UnsafeCreateEntityDesc.CreateCopy(desc.unsafeDesc, Allocator.Temp);
            _commands.Add((sortIndex, () => copy.Create(em, entity)));
            return entity;
        }

        public void EnqueueSetComponent<T>(ECSEntity entity, T value, int sortIndex) where T : struct
        {
            var em = _entityManager;
            _commands.Add((sortIndex, () => em.SetComponent(entity, value)));
        }

        public void EnqueueAddComponent<T>(ECSEntity entity, T value, int sortIndex) where T : struct
        {
            var em = _entityManager;
            _commands.Add((sortIndex, () => em.AddComponent(entity, value)));
        }

        public void EnqueueAddComponent<T>(ECSEntity entity, int sortIndex) where T : struct => EnqueueAddComponent(entity, default(T), sortIndex);

        public void EnqueueDestroyEntity(ECSEntity entity, int sortIndex)
        {
            var em = _entityManager;
            _commands.Add((sortIndex, () => em.DestroyEntity(entity)));
        }
    }

    public class EntityCommandSystem : ComponentSystem { }
}
