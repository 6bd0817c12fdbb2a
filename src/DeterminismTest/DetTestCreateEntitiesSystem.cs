/*
 * During world creation, places numToSpawn copies of a prefab at positions seeded from systemId
 * and each spawn index. It links every new ECS entity to a new physics entity in the physics
 * database. All the work is scheduled from ScheduleCreateWorld; OnUpdate passes its handle through
 * unchanged.
 */
using System;
using GGECS;
using GGECS.Systems;
using GGPhys.Collision;
using GGUtil.Math;
using GGWorldGen;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;
using UnityEngine;
using Random = Unity.Mathematics.Random;

namespace DeterminismTest
{
    public class CreateEntitiesInWorldGameData : GameData
    {
        public int numToSpawn;
        public GameObject prefab;

    }

    public class CreateEntitiesInWorldSystem : JobComponentSystemWithData<CreateEntitiesInWorldGameData>, IWorldCreator
    {
        protected override void OnCreate()
        {
            // Declares the world transaction and the physics transaction and database that
            // ScheduleCreateWorld fetches.
            UsesWorldTransaction();
            UsesExternalData<GamePhysicsTransaction>(false);
            UsesExternalData<PhysicsDatabase>(false);
        }

        public JobHandle ScheduleCreateWorld(GeneratedWorld worldToCreate, CreateWorldSettings settings, JobHandle handle)
        {
            // Persistent because the job outlives this call; it is disposed by a job chained after
            // the spawn job.
            var desc = new NativeCreateWizGunEntityDesc(world, data.prefab, Allocator.Persistent);
           
            handle = new SpawnEntitiesJob()
            {
                desc = desc,
                    worldSize = GameDataCache.GetGameData<DetTestSpaceData>(this).worldSize,
                    systemId = systemId,
                    numToSpawn = data.numToSpawn,
                    ecsTransaction = GetWorldTransaction(),
                    physTransaction = GetExternalData<GamePhysicsTransaction>(false).transaction,
                    physDatabase = GetExternalData<PhysicsDatabase>(false),
                    worldVersion = entityManager.worldVersion
            }.Schedule(handle);
            handle = desc.Dispose(handle);
            
            return handle;
        }

        protected override JobHandle OnUpdate(JobHandle handle)
        {
            return handle;
        }

        [BurstCompile]
        private struct SpawnEntitiesJob : IJob
        {
            public int numToSpawn;
            [ReadOnly] 
            public NativeCreateWizGunEntityDesc desc;
            public float worldSize;
            
            public int systemId;
            public uint worldVersion;
              
            public EntityManagerTransaction ecsTransaction;
            public GGPhys.PhysicsTransaction physTransaction;
            public PhysicsDatabase physDatabase;
            public void Execute()
            {
                for (int i = 0; i < numToSpawn; ++i)
                {
                    // Each entity gets its own temporary copy, so setting its position leaves the
                    // shared prefab description unchanged. The copy is disposed at the end of the
                    // iteration.
                    var descCopy = UnsafeCreateEntityDesc.CreateCopy(desc.ecsDesc.unsafeDesc, Allocator.Temp);
                    var r = MathUtil.GetRandom(systemId, i);
                    //update the pos of the copy
                    float wSize = worldSize / 2f - 5f;
                    PositionComp pos = new PositionComp();
                    // Position is set only when the prefab carries a PositionComp. With worldSize
                    // 110, wSize is 50 and positions fall in [-50, 50).
                    if (descCopy.TryGetComponentData<PositionComp>(ref pos))
                    {
                        pos.position = new float2(r.NextFloat(-wSize, wSize), r.NextFloat(-wSize, wSize));
                        descCopy.SetComponentData(pos);
                    }
                    
                    //create and associate
                    var ecsEntity = ecsTransaction.CreateEntity(descCopy);
                    // The physics entity comes from the shared physics description, not from the
                    // copy.
                    var physEntity = physTransaction.CreateEntity(desc.physDesc);
                    physDatabase.Associate(ecsEntity, physEntity);
                  
                    descCopy.Dispose();
                }
            }
        }
    }
}
