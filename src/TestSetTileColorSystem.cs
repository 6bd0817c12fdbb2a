/*
 * Mirrors entities that have a TilePositionComp onto a Tilemap. Each update a job gathers which
 * tracked entities appeared or disappeared. The main-thread phase then clears the tile at each
 * removed entity's stored position and sets the configured tile at each new entity's position.
 * DataHandle caches each position as a Vector3Int, so a removed entity's tile can be cleared
 * without reading its component. When focus is lost, every active tile is cleared and tracking is
 * reset.
 */
using GGECS;
using GGUtil;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using UnityEngine;
using UnityEngine.Tilemaps;

public class TestSetTileColorSystem : PresentationJobComponentSystemWithData<TestSetTileColorGameData>
{
    private PresentationEntities<Vector3Int, DataHandle> _entities;

    protected override void OnCreate()
    {
        _entities = new PresentationEntities<Vector3Int, DataHandle>(this, false, Allocator.Persistent);
    }

    protected override void OnDestroy()
    {
        _entities.Dispose();
    }

    protected override JobHandle OnUpdatePhaseJob(JobHandle handle)
    {
        var dataHandle = new DataHandle();
        dataHandle.tilePosComp = GetComponentFromEntity<TilePositionComp>(true);
        // The gather job is chained after the incoming handle, and its handle is returned so that
        // other work can depend on it.
        return _entities.ScheduleGatherCreationDeletions(dataHandle, handle);
    }

    protected override void OnUpdatePhaseMain()
    {
        Tilemap tilemap = data.tm;
        TileBase tile = data.tile;
        // Returns before touching the tilemap when either reference is unset.
        if (tilemap == null || tile == null) {
            return;
        }

        for (int i = 0; i < _entities.oldEntities.Length; i++) {
            var oldEntity = _entities.oldEntities[i];
            tilemap.SetTile(oldEntity.data, null);
        }

        for (int i = 0; i < _entities.newEntities.Length; i++) {
            var newEntity = _entities.newEntities[i];
            // New entities are read through the entity manager, while removed ones use the
            // position cached in their data.
            var tilePos = entityManager.GetComponent<TilePositionComp>(newEntity.entity);
            tilemap.SetTile(tilePos.position.AsVector3Int(), tile);
        }
    }

    protected override void OnFocusLost()
    {
        var activeEntities = _entities.GetActiveEntities(Allocator.Temp);
        int count = activeEntities.Keys.Length;
        for (int i = 0; i < count; i++) {
            // Skips the tilemap when it is unset, as the update does; the entities are still forgotten.
            if (data.tm != null) {
                data.tm.SetTile(activeEntities.Values[i], null);
            }
        }

        activeEntities.Dispose();
        // Forgets every tracked entity once its tile has been cleared.
        _entities.Clear();
    }

    [BurstCompile]
    private struct DataHandle : IPresentationEntitiesHandle<Vector3Int>
    {
        [ReadOnly]
        public ComponentFromEntity<TilePositionComp> tilePosComp;

        public Vector3Int GetData(ECSEntity entity)
        {
            return tilePosComp.GetComponent(entity).position.AsVector3Int();
        }
    }
}
