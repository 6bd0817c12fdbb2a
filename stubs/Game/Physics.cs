// Stand-in for the maker's physics (GGPhys) and the game's physics glue: a world that keeps its
// bodies; the command, creation and destruction buffers queue changes that FlushBuffers applies in
// sort-index order (creations, then commands, then destructions), after which each body moves one
// frame by its velocity, slowed by its drag. Job dependencies are plain handles: jobs run at once.
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;
using GGECS;

namespace GGPhys
{
    public struct PhysicsEntity : IEquatable<PhysicsEntity>
    {
        public int id;

        public static readonly PhysicsEntity invalid = default;

        public bool Equals(PhysicsEntity other) => id == other.id;
        public override bool Equals(object obj) => obj is PhysicsEntity e && Equals(e);
        public override int GetHashCode() => id;
        public static bool operator ==(PhysicsEntity a, PhysicsEntity b) => a.id == b.id;
        public static bool operator !=(PhysicsEntity a, PhysicsEntity b) => a.id != b.id;
    }

    public enum ColliderType : byte { None, Box, Circle, Capsule }

    public enum ForceType { Impulse }

    public struct ColliderData
    {
        public ColliderType type;
        public GGUtil.Math.spinor rotation;
        public float2 size;
    }

    public struct PhysicsEntityDesc
    {
        public float invMass;
        public float drag;
        public float friction;
        public bool isKinematic;
        public bool isSleepable;
        public ColliderData collisionData;
    }

    public struct NativeCreatePhysicsEntityDesc
    {
        public PhysicsEntityDesc desc;

        public NativeCreatePhysicsEntityDesc(PhysicsEntityDesc desc, Allocator allocator) { this.desc = desc; }
        public void Dispose() { }
    }

    public class PhysicsSettings
    {
        public int framesPerSecond = 60;
    }

    public class PhysicsWorld
    {
        private class Body
        {
            public PhysicsEntityDesc desc;
            public float2 position;
            public float2 velocity;
        }

        private readonly SortedDictionary<int, Body> _bodies = new SortedDictionary<int, Body>();
        private readonly List<(int phase, int sortIndex, Action action)> _queued = new List<(int, int, Action)>();
        private int _nextId = 1;

        internal PhysicsEntity ReserveEntity() => new PhysicsEntity { id = _nextId++ };

        internal void Add(PhysicsEntity entity, PhysicsEntityDesc desc) => _bodies[entity.id] = new Body { desc = desc };

        internal void Enqueue(int phase, int sortIndex, Action action) => _queued.Add((phase, sortIndex, action));

        private void WithBody(PhysicsEntity entity, Action<Body> action)
        {
            if (_bodies.TryGetValue(entity.id, out var body))
                action(body);
        }

        internal void SetPosition(PhysicsEntity entity, float2 position) => WithBody(entity, b => b.position = position);

        internal void AddImpulse(PhysicsEntity entity, float2 impulse) => WithBody(entity, b => b.velocity += impulse * b.desc.invMass);

        internal void Destroy(PhysicsEntity entity) => _bodies.Remove(entity.id);

        public PhysicsEntity CreateEntity(NativeCreatePhysicsEntityDesc desc)
        {
            var entity = ReserveEntity();
            Add(entity, desc.desc);
            return entity;
        }

        public PhysicsCommandBuffer GetPhysicsCommandBuffer(bool readOnly) => new PhysicsCommandBuffer { world = this };
        public PhysicsCreationBuffer GetPhysicsCreationBuffer(bool readOnly) => new PhysicsCreationBuffer { world = this };
        public PhysicsDestructionBuffer GetPhysicsDestructionBuffer(bool readOnly) => new PhysicsDestructionBuffer { world = this };
        public JobHandle GetPhysicsCommandBufferDependency() => default;
        public JobHandle GetPhysicsCreationBufferDependency() => default;
        public void AddPhysicsCommandBufferDependency(JobHandle handle) { }
        public void AddPhysicsCreationBufferDependency(JobHandle handle) { }
        public void AddPhysicsDestructionBufferDependency(JobHandle handle) { }
        public void CompleteAllJobs() { }

        public void FlushBuffers()
        {
            var queued = _queued.OrderBy(q => q.phase).ThenBy(q => q.sortIndex).ToList();
            _queued.Clear();
            foreach (var q in queued)
                q.action();
            float dt = TimeUtil.deltaTime;
            foreach (var body in _bodies.Values)
            {
                body.position += body.velocity * dt;
                body.velocity *= math.max(0f, 1f - body.desc.drag * dt);
            }
        }
    }

    public struct PhysicsCommandBuffer
    {
        internal PhysicsWorld world;

        public void EnqueueSetPosition(PhysicsEntity entity, float2 position, int sortIndex)
        {
            var w = world;
            w.Enqueue(1, sortIndex, () => w.SetPosition(entity, position));
        }

        public void AddForce(PhysicsEntity entity, float2 force, ForceType type, int sortIndex)
        {
            var w = world;
            w.Enqueue(1, sortIndex, () => w.AddImpulse(entity, force));
        }
    }

    public struct PhysicsCreationBuffer
    {
        internal PhysicsWorld world;

        public PhysicsEntity CreateEntity(NativeCreatePhysicsEntityDesc desc, int sortIndex)
        {
            var w = world;
            var entity = w.ReserveEntity();
            var d = desc.desc;
            w.Enqueue(0, sortIndex, () => w.Add(entity, d));
            return entity;
        }
    }

    public struct PhysicsDestructionBuffer
    {
        internal PhysicsWorld world;

        public void EnqueueDestroyEntity(PhysicsEntity entity, int sortIndex)
        {
            var w = world;
            w.Enqueue(2, sortIndex, () => w.Destroy(entity));
        }
    }

    public struct PhysicsTransaction
    {
        internal PhysicsWorld world;

        public PhysicsEntity CreateEntity(NativeCreatePhysicsEntityDesc desc) => world.CreateEntity(desc);
    }
}

// The world's physics transaction, as external data.
public struct GamePhysicsTransaction : IWorldShared
{
    public GGPhys.PhysicsTransaction transaction;

    public void Init(ECSWorld world) { transaction = new GGPhys.PhysicsTransaction { world = world.gameWorld.physicsWorld }; }
}

// Links ECS entities to their physics bodies.
public struct PhysicsDatabase : IWorldShared
{
    internal Dictionary<ECSEntity, GGPhys.PhysicsEntity> bodies;

    public void Init(ECSWorld world) { bodies = new Dictionary<ECSEntity, GGPhys.PhysicsEntity>(); }
    public void Associate(ECSEntity entity, GGPhys.PhysicsEntity physEntity) => bodies[entity] = physEntity;
}

// Pushes an entity's linked body (through PhysicsDatabase); an entity without a body is not pushed.
public struct GamePhysicsHelper : IWorldShared
{
    private PhysicsDatabase _database;
    private GGPhys.PhysicsWorld _physics;

    public void Init(ECSWorld world)
    {
        _database = world.GetShared<PhysicsDatabase>();
        _physics = world.gameWorld.physicsWorld;
    }

    public void AddImpulse(ECSEntity entity, float2 impulse, int sortIndex)
    {
        if (_database.bodies.TryGetValue(entity, out var body))
            _physics.GetPhysicsCommandBuffer(false).AddForce(body, impulse, GGPhys.ForceType.Impulse, sortIndex);
    }
}

public class GamePhysicsHelperBuilder { }

public class PhysicsSettingsData : GameData
{
    public GGPhys.PhysicsSettings settings = new GGPhys.PhysicsSettings();
}
