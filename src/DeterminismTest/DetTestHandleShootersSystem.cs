/*
 * Creates a set number of gun-carrying entities when the world is built, then each update asks
 * every manually fired gun to shoot. World creation schedules a single job. For each shooter it
 * copies the prefab's entity description, places it at a random point in a square around the
 * origin, picks auto or manual fire at random and randomizes the gun's tuning values. It then
 * creates the ECS entity and a physics entity and links the two. The shared description is
 * disposed by chaining its disposal onto the job's handle. Each frame, manual guns get a
 * primary-fire trigger; auto guns are only marked with AutoGunComp.
 */
using System;
using GGAI;
using GGECS;
using GGECS.Systems;
using GGECS.Triggers;
using DeterminismTest;
using GGUtil.Math;
using GGWorldGen;
using GGPhys;
using GGPhys.Utility;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using UnityEngine;

namespace DeterminismTest
{
    /// <summary>
    /// Settings for this system: the prefab whose ECS and physics description is cloned for each
    /// shooter, and how many shooters to build.
    /// </summary>
    public class DetTestHandleShootersGameData : GameData
    {
        public GameObject prefab;
        /// <summary>
        /// Zero or a negative value creates no shooters, since the creation loop runs only while
        /// the index is below this count.
        /// </summary>
        public int numToCreate;
    }
    
    public class DetTestHandleShootersSystem : JobComponentSystemWithData<DetTestHandleShootersGameData>, IWorldCreator
    {
        private DefaultEntityQuery _query;

        protected override void OnCreate()
        {
            // Every entity with a ProjectileGunComp; OnUpdate walks this query to send shoot
            // triggers.
            _query = CreateDefaultEntityQuery(CompType.ReadOnly<ProjectileGunComp>());
            AddUsesComponents(CompType.ReadOnly<AutoGunComp>());
            UsesTrigger<DetTestShootGunTrigger>();
            UsesHelper<CreateEntityHelper>();
            UsesWorldTransaction();
            UsesExternalData<GamePhysicsTransaction>(false);
            UsesExternalData<PhysicsDatabase>(false);
        }

        public JobHandle ScheduleCreateWorld(GeneratedWorld worldToCreate, CreateWorldSettings settings, JobHandle handle)
        {
            // Allocated with TempJob because the creation job reads it after this method returns;
            // it is freed further down through the job handle, not here.
            var desc = new NativeCreateWizGunEntityDesc(world, data.prefab, Allocator.TempJob);
        
            // startingComp comes from the prefab, so any gun field the job does not randomize
            // keeps the prefab's value; worldSize comes from the DetTestSpaceData settings.
            handle = new CreateShootersJob
            {
                desc = desc,
                worldSize = GameDataCache.GetGameData<DetTestSpaceData>(this).worldSize,
                systemId = systemId,
                startingComp = desc.ecsDesc.GetComponentData<ProjectileGunComp>(),
                worldVersion = entityManager.worldVersion,
                numToCreate = data.numToCreate,
                ecsTransaction = GetWorldTransaction(),
                physTransaction = GetExternalData<GamePhysicsTransaction>(false).transaction,
                physDatabase = GetExternalData<PhysicsDatabase>(false)
            }.Schedule(handle);
            
            // Disposal is scheduled after the creation job, so the description is not freed while
            // the job still reads it.
            handle = desc.Dispose(handle);

            return handle;
        }

        protected override JobHandle OnUpdate(JobHandle handle)
        {
            var job = new ShootTheShootersJob() { trigger = GetTriggerBuffer<DetTestShootGunTrigger>() };
            return ForEachScheduler.Schedule0<ShootTheShootersJob, ProjectileGunComp>(ref job, _query, handle);
        }

        [BurstCompile]
        private struct CreateShootersJob : IJob
        {
            public int numToCreate;
            [ReadOnly] public NativeCreateWizGunEntityDesc desc;
            public float worldSize;
            public int systemId;
            public uint worldVersion;
            public ProjectileGunComp startingComp;
            public EntityManagerTransaction ecsTransaction;
            public PhysicsTransaction physTransaction;
            public PhysicsDatabase physDatabase;

            public void Execute()
            {
                for (var i = 0; i < numToCreate; i++)
                {
                    // Each shooter gets its own Temp copy, so AddToArchetype and SetComponentData
                    // change only that copy and not the shared prefab description; the copy is
                    // disposed at the end of the iteration.
                    var ecsDesc = UnsafeCreateEntityDesc.CreateCopy(desc.ecsDesc.unsafeDesc, Allocator.Temp);
                    // Seeded from system id and loop index, so the same settings give the same
                    // shooters on every run.
                    var random = MathUtil.GetRandom(systemId, i);

                    // Keeps shooters a margin inside the world: with worldSize 100 this gives 45,
                    // so x and y fall between -45 and 45.
                    var bufferedWorldSize = worldSize / 2 - 5f;
                    PositionComp pos = default;
                    // The position draws happen only when the prefab has a PositionComp; without
                    // it the two draws are skipped and every later value for this shooter comes
                    // from a different point in the sequence.
                    if (ecsDesc.TryGetComponentData(ref pos))
                    {
                        pos.position = new Unity.Mathematics.float2(random.NextFloat(-bufferedWorldSize,bufferedWorldSize), random.NextFloat(-bufferedWorldSize,bufferedWorldSize));
                        ecsDesc.SetComponentData(pos);
                    }
                    
                    var gun = startingComp;
                    // About half the shooters become automatic and get AutoGunComp added to their
                    // archetype; the rest fire only through the trigger sent in OnUpdate.
                    if (random.NextFloat() > 0.5f)
                    {
                        gun.shootType = GunShootType.Auto;
                        ecsDesc.AddToArchetype<AutoGunComp>();
                    }
                    else
                    {
                        gun.shootType = GunShootType.Manual;
                    }
                    
                    gun.multipliers.effectiveness = random.NextFloat();
                    gun.multipliers.speed = random.NextFloat(0.1f, 20f);
                    gun.shooterBackForce = random.NextFloat(0, 200f);
                    gun.slowDownMultiplier = random.NextFloat();
                    gun.slowDownDuration = random.NextFloat(0, 3f);
                    gun.baseTimeBetweenShots = random.NextFloat();
                    gun.numOfBulletsFired = random.NextInt(1, 5);
                    // Spread is capped at Math.PI/2 radians, a quarter turn.
                    gun.spreadAmountRadians = random.NextFloat(0, (float)Math.PI/2);
                    
                    // The component is added to the archetype before its value is set on the copy.
                    ecsDesc.AddToArchetype<ProjectileGunComp>();
                    ecsDesc.SetComponentData(gun);
                    
                    // The ECS entity goes through the world transaction, and its physics body is
                    // built from the prefab's physics description; Associate then links the two in
                    // the physics database.
                    var ecsEntity = ecsTransaction.CreateEntity(ecsDesc);
                    var entity = physTransaction.CreateEntity(desc.physDesc);
                    physDatabase.Associate(ecsEntity, entity);
                    
                    ecsDesc.Dispose();
                }
            }
        }
        
        [BurstCompile]
        private struct ShootTheShootersJob : IJobForEach0<ProjectileGunComp>
        {
            public TriggerCommandBuffer<DetTestShootGunTrigger> trigger;

            public void Execute(ECSEntity entity, int index, ProjectileGunComp gun)
            {
                if (gun.shootType == GunShootType.Manual)
                {
                    var t = new DetTestShootGunTrigger
                    {
                        primaryFire = true
                    };
                    // The iteration index is passed along with the entity when enqueuing, as the
                    // trigger buffer requires.
                    trigger.EnqueueTrigger(entity, t, index);
                }
            }
        }
    }
}
