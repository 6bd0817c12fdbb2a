// Stand-in for the maker's presentation framework and game behaviours: PresentationEntities (tracks
// which entities hold the component a handle reads, and gives the new and removed ones since the
// last gather), SimulationChunkSystem, ElementsUtil and PlayerBehaviour. Plain rules:
// - an entity is active for simulation when its world is always active, when it has no PositionComp,
//   or when its chunk, floor(position / CHUNK_SIZE), lies within ACTIVE_CHUNK_RADIUS chunks of the
//   origin on both axes;
// - an element's level index is floor(amount / 25).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Unity.Collections;
using Unity.Jobs;
using UnityEngine;
using GGECS;
using GGECS.Systems;

namespace GGECS
{
    public interface IPresentationEntitiesHandle<T> where T : struct
    {
        T GetData(ECSEntity entity);
    }

    public class PresentationEntities<TData, THandle> where TData : struct where THandle : struct, IPresentationEntitiesHandle<TData>
    {
        public struct Entry
        {
            public ECSEntity entity;
            public TData data;
        }

        private readonly ECSSystemBase _system;
        private readonly bool _refreshData;
        private readonly CompType[] _query;
        private readonly Dictionary<ECSEntity, TData> _active = new Dictionary<ECSEntity, TData>();
        public NativeArray<Entry> newEntities;
        public NativeArray<Entry> oldEntities;

        // With refreshData, each gather reads the data of the entities still held again; without, an
        // entity keeps the data read when it was first gathered.
        public PresentationEntities(ECSSystemBase system, bool refreshData, Allocator allocator)
        {
            _system = system;
            _refreshData = refreshData;
            var compType = typeof(THandle).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Select(f => f.FieldType).First(t => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(ComponentFromEntity<>))
                .GetGenericArguments()[0];
            _query = new[] { new CompType { type = compType, access = CompAccess.ReadOnly } };
            Clear();
        }

        public JobHandle ScheduleGatherCreationDeletions(THandle handle, JobHandle dependency)
        {
            var current = _system.entityManager.GetEntities(_query);
            var held = new HashSet<ECSEntity>(current);
            var removed = _active.Keys.Where(e => !held.Contains(e)).OrderBy(e => e.index).Select(e => new Entry { entity = e, data = _active[e] }).ToArray();
            foreach (var entry in removed)
                _active.Remove(entry.entity);
            var added = new List<Entry>();
            foreach (var entity in current)
            {
                if (!_active.ContainsKey(entity))
                    added.Add(new Entry { entity = entity, data = handle.GetData(entity) });
                else if (_refreshData)
                    _active[entity] = handle.GetData(entity);
            }
            foreach (var entry in added)
                _active[entry.entity] = entry.data;
            newEntities = new NativeArray<Entry>(added.ToArray(), Allocator.Persistent);
            oldEntities = new NativeArray<Entry>(removed, Allocator.Persistent);
            return dependency;
        }

        public NativeKeyValueArrays<ECSEntity, TData> GetActiveEntities(Allocator allocator)
        {
            var arrays = new NativeKeyValueArrays<ECSEntity, TData>(_active.Count, allocator, NativeArrayOptions.ClearMemory);
            int i = 0;
            foreach (var pair in _active.OrderBy(p => p.Key.index))
            {
                arrays.Keys[i] = pair.Key;
                arrays.Values[i++] = pair.Value;
            }
            return arrays;
        }

        public void Clear()
        {
            _active.Clear();
            newEntities = new NativeArray<Entry>(0, Allocator.Persistent);
            oldEntities = new NativeArray<Entry>(0, Allocator.Persistent);
        }

        public void Dispose()
        {
            _active.Clear();
            newEntities.Dispose();
            oldEntities.Dispose();
        }
    }
}

public class SimulationChunkSystem : ComponentSystem
{
    public const float CHUNK_SIZE = 16f;
    public const int ACTIVE_CHUNK_RADIUS = 2;

    public bool IsEntityActive(ECSEntity entity)
    {
        if (world.gameWorld != null && world.gameWorld.alwaysActiveForSimulation)
            return true;
        if (!entityManager.TryGetComponent<PositionComp>(entity, out var pos))
            return true;
        return Math.Abs(MathF.Floor(pos.position.x / CHUNK_SIZE)) <= ACTIVE_CHUNK_RADIUS
            && Math.Abs(MathF.Floor(pos.position.y / CHUNK_SIZE)) <= ACTIVE_CHUNK_RADIUS;
    }
}

public static class ElementsUtil
{
    public const float AMOUNT_PER_LEVEL = 25f;

    public static int GetLevelIndex<T>(ElementalComp<T> comp) where T : struct => (int)MathF.Floor(comp.compAmount / AMOUNT_PER_LEVEL);
}

// A behaviour of the player's scene: once the universe is valid it calls OnPlayerStart once, then
// OnPlayerUpdate every frame (from its own Update, so subclasses keep Start for themselves).
public abstract class PlayerBehaviour : MonoBehaviour
{
    private bool _playerStarted;

    protected ECSWorld world => GameUniverse.mainWorld.world;

    protected abstract void OnPlayerStart();
    protected abstract void OnPlayerUpdate();

    private void Update()
    {
        if (!GameUniverse.isValid)
            return;
        if (!_playerStarted)
        {
            _playerStarted = true;
            OnPlayerStart();
        }
        OnPlayerUpdate();
    }
}
