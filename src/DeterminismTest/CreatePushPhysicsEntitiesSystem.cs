/*
 * Runs a physics stress test. At start it builds 100 random entity descriptions, creates 5000
 * physics entities that cycle through them, and scatters those entities across the world. After
 * that, each frame pushes a random subset of them with impulses. On every fifth frame it also
 * destroys and creates a random number of entities. Every generator is seeded through
 * MathUtil.GetRandom from systemId together with the frame and/or an item index. _physEntities is
 * shared by the update jobs: ApplyForceJob reads it, then GenerateCreateDestroyJob edits it on one
 * thread and reserves placeholder slots, then CreateDestroyJob fills those slots, and the chained
 * handles keep this order.
 */
using System;
using GGECS;
using GGECS.Systems;
using GGPhys;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;
using Random = Unity.Mathematics.Random;

namespace DeterminismTest
{
    public class CreatePushPhysicsEntitiesSystem : JobComponentSystem
    {
        /// <summary>
        /// The live count is held inside these bounds only by the every-fifth-frame create/destroy
        /// step. The 5000 entities made at start sit between them.
        /// </summary>
        private const int MAX_NUM_OF_ENTITIES = 6000;
        private const int MIN_NUM_OF_ENTITIES = 4000;
        /// <summary>
        /// This is the exclusive upper bound for NextInt, so each batch draws 1 to 49 creations or
        /// destructions. ApplyForceJob also uses it as its 1-in-50 selector and as its force
        /// magnitude cap.
        /// </summary>
        private const int MAX_CREATE_DESTROY = 50;
        private const int MIN_CREATE_DESTROY = 1;
        /// <summary>
        /// GenerateCreateDestroyJob acts only when gameFrame is a multiple of this, e.g. frames 0,
        /// 5 and 10.
        /// </summary>
        private const int DESTROY_CREATE_FREQUENCY = 5;
        
        /// <summary>
        /// Holds every physics entity this system owns, indexed by job index. Between
        /// GenerateCreateDestroyJob and CreateDestroyJob, new slots hold PhysicsEntity.invalid and
        /// removed entities have already been swapped out.
        /// </summary>
        private NativeList<GGPhys.PhysicsEntity> _physEntities;
        /// <summary>
        /// Per-frame work list, cleared and rebuilt by GenerateCreateDestroyJob and consumed by
        /// CreateDestroyJob.
        /// </summary>
        private NativeList<EntityCreateDestroy> _createDestroyList;


        /// <summary>
        /// One pending operation. It is a destruction when entityToRemove is not
        /// PhysicsEntity.invalid; otherwise it creates descToCreate and stores the result in
        /// _physEntities[createIndex].
        /// </summary>
        private struct EntityCreateDestroy
        {
            public GGPhys.PhysicsEntity entityToRemove;
            public GGPhys.PhysicsEntityDesc descToCreate;
            public int createIndex;
        }
        
        protected override void OnCreate()
        {
            // Both lists are persistent and are disposed in OnDestroy.
            _physEntities = new NativeList<GGPhys.PhysicsEntity>(Allocator.Persistent);
            _createDestroyList = new NativeList<EntityCreateDestroy>(Allocator.Persistent);
        }

        protected override void OnStart()
        {
            // 100 shared descriptions; entity i uses description i % 100, so entity 250 gets
            // description 50.
            NativeArray<PhysicsEntityDesc> desc = new NativeArray<PhysicsEntityDesc>(100, Allocator.TempJob);
            var setupJob = new CreateDescriptionsJob()
            {
                descriptions = desc,
                systemId = systemId
            };
            JobHandle handle = setupJob.Schedule(desc.Length, 32);
            // Completed at once because the main-thread loop below reads the descriptions.
            handle.Complete();

            var physWorld = world.GetSystem<GameWorldSystem>().gameWorld.physicsWorld;
            int physEntitiesToCreate = 5000;
            for (int i = 0; i < physEntitiesToCreate; i++)
            {
                // A temporary native wrapper for each entity, disposed as soon as CreateEntity has
                // used it.
                var physEntityDesc = new NativeCreatePhysicsEntityDesc(desc[i % desc.Length], Allocator.Temp);
                var physEntity = physWorld.CreateEntity(physEntityDesc);
                _physEntities.Add(physEntity);
                physEntityDesc.Dispose();
            }

            // Positions go through the command buffer, so the job waits on that buffer's current
            // dependency and the buffer is flushed afterwards.
            handle = new SetPositionJob()
            {
                buffer = physWorld.GetPhysicsCommandBuffer(false),
                entities = _physEntities,
                spawnSize = GameDataCache.GetGameData<DetTestSpaceData>(this).worldSize - 5,
                systemId = systemId
            }.Schedule(_physEntities.Length, 256, physWorld.GetPhysicsCommandBufferDependency());
            
            // The job must finish before FlushBuffers so that every queued position is included.
            handle.Complete();
            physWorld.FlushBuffers();
            
            
            // Physics jobs are completed before the descriptions array is disposed and the method
            // returns.
            physWorld.CompleteAllJobs();
            desc.Dispose();
        }

        protected override void OnDestroy()
        {
            _physEntities.Dispose();
            _createDestroyList.Dispose();
        }

        protected override JobHandle OnUpdate(JobHandle handle)
        {
            // ApplyForceJob writes to the shared command buffer, so it waits both for this
            // system's input and for earlier writers of that buffer.
            handle = JobHandle.CombineDependencies(handle, SimUtil.physics.GetPhysicsCommandBufferDependency());
            
            // The item count is read now from _physEntities.Length. The list is only changed later
            // in the frame by jobs chained on this job's handle, so the count stays valid while it
            // runs.
            handle = new ApplyForceJob()
            {
                buffer = SimUtil.physics.GetPhysicsCommandBuffer(false),
                entities = _physEntities,
                systemId = systemId,
                gameFrame = TimeUtil.gameFrame
            }.Schedule(_physEntities.Length, 128, handle);
            // Registers this job so that later users of the command buffer wait for it.
            SimUtil.physics.AddPhysicsCommandBufferDependency(handle);
            
            // The creation buffer dependency is merged before the single-threaded generator runs,
            // so CreateDestroyJob, which enqueues into that buffer, inherits it.
            handle = JobHandle.CombineDependencies(handle, SimUtil.physics.GetPhysicsCreationBufferDependency());

            handle = new GenerateCreateDestroyJob()
            {
                list = _createDestroyList,
                entities = _physEntities,
                systemId = systemId,
                gameFrame = TimeUtil.gameFrame
            }.Schedule(handle);

            // Scheduled against the list itself as IJobParallelForDefer, so the item count is
            // whatever GenerateCreateDestroyJob left in it. On frames that are not a multiple of
            // five that count is zero.
            handle = new CreateDestroyJob()
            {
                createBuffer = SimUtil.physics.GetPhysicsCreationBuffer(false),
                destroyBuffer = SimUtil.physics.GetPhysicsDestructionBuffer(false),
                entities = _physEntities,
                list = _createDestroyList
            }.Schedule(_createDestroyList, 2, handle);
            // Both buffers get the same handle because a single job enqueues into both.
            SimUtil.physics.AddPhysicsCreationBufferDependency(handle);
            SimUtil.physics.AddPhysicsDestructionBufferDependency(handle);
            
            return handle;
        }

        /// <summary>
        /// Fills one description per index in parallel; each index writes only its own element.
        /// </summary>
        [BurstCompile]
        private struct CreateDescriptionsJob : IJobParallelFor
        {
            public NativeArray<PhysicsEntityDesc> descriptions;
            public int systemId;

            public void Execute(int index)
            {
                // Seeded from systemId and index only, so the descriptions do not vary with the
                // frame.
                var r = GGUtil.Math.MathUtil.GetRandom(systemId, index);
                descriptions[index] = CreateRandomPhysicsDesc(r);
            }
        }

        /// <summary>
        /// Queues a random start position for each entity in _physEntities.
        /// </summary>
        [BurstCompile]
        private struct SetPositionJob : IJobParallelFor
        {
            public PhysicsCommandBuffer buffer;
            public int spawnSize;
            public int systemId;
            [ReadOnly]
            public NativeArray<GGPhys.PhysicsEntity> entities;

            public void Execute(int index)
            {
                var r = GGUtil.Math.MathUtil.GetRandom(systemId, index);
                // NextFloat(-s, s) / 2 gives [-s/2, s/2). With worldSize 105, spawnSize is 100 and
                // positions fall in [-50, 50).
                float x = r.NextFloat(-spawnSize, spawnSize) / 2f;
                float y = r.NextFloat(-spawnSize, spawnSize) / 2f;

                var targetPos = new float2(x, y);
                
                buffer.EnqueueSetPosition(entities[index], targetPos, index);
            }
        }
        
        /// <summary>
        /// Selects roughly one entity in fifty each frame and queues a random impulse on it.
        /// </summary>
        [BurstCompile]
        private struct ApplyForceJob : IJobParallelFor
        {
            public PhysicsCommandBuffer buffer;
            [ReadOnly]
            public NativeList<PhysicsEntity> entities;
            public int systemId;
            public long gameFrame;
            
            public void Execute(int index)
            {
                // when is drawn from 0..49 per entity and frame, and the push happens only if it
                // equals index % 50. For example, index 123 is pushed on frames where the draw is
                // 23.
                var r = GGUtil.Math.MathUtil.GetRandom(systemId, GGUtil.Math.MathUtil.GetRandomSeed(gameFrame), index);
                var when = r.NextInt(0, MAX_CREATE_DESTROY);
                if (index % MAX_CREATE_DESTROY != when)
                {
                    return;
                }
                
                // Direction and strength come from a generator seeded by index alone, without the
                // frame or systemId.
                r = GGUtil.Math.MathUtil.GetRandom(index);
                var entity = entities[index];
                
                // Rotates the unit Y vector about Z by a drawn integer amount; only x and y are
                // kept.
                var dir = Unity.Mathematics.math.mul(Unity.Mathematics.quaternion.RotateZ(r.NextInt(0, 360)), new Unity.Mathematics.float3(0, 1, 0));
                // Scaled by an integer from 1 to 49.
                var newDir = new Unity.Mathematics.float2(dir.x, dir.y) * r.NextInt(1, MAX_CREATE_DESTROY);
                
                buffer.AddForce(entity, newDir, ForceType.Impulse, index);
            }
        }

        [BurstCompile]
        private struct GenerateCreateDestroyJob : IJob
        {
            public NativeList<EntityCreateDestroy> list;
            public NativeList<PhysicsEntity> entities;
            public int systemId;
            public long gameFrame;
            
            public void Execute()
            {
                //scrap the old list
                list.Clear();

                // The list was cleared first, so frames that return here leave it empty and
                // CreateDestroyJob does nothing.
                if (gameFrame % DESTROY_CREATE_FREQUENCY != 0)
                {
                    return;
                }
                //basic idea: each frame, create or destroy n entities where n is between a limit
                //also treat the list a basic ringbuffer
                
                var r = GGUtil.Math.MathUtil.GetRandom(systemId, GGUtil.Math.MathUtil.GetRandomSeed(gameFrame));
                // Destroys up to 1..49 entities, stopping once the count reaches MIN. For example,
                // with 4003 entities and a draw of 10, only 3 are removed.
                int numToDestroy = r.NextInt(MIN_CREATE_DESTROY, MAX_CREATE_DESTROY);
                for (int i = 0; i < numToDestroy; ++i)
                {
                    if (entities.Length <= MIN_NUM_OF_ENTITIES)
                    {
                        break;
                    }
                    
                    //just remove at the random index, the enqueues will be serialized to it later
                    var targetIndex = r.NextInt(entities.Length);
                    EntityCreateDestroy createDestroy = new EntityCreateDestroy();
                    createDestroy.entityToRemove = entities[targetIndex];
                    list.Add(createDestroy);
                    // RemoveAtSwapBack moves the last entry into targetIndex, so the order of
                    // _physEntities is not preserved.
                    entities.RemoveAtSwapBack(targetIndex);

                }

                // Creations stop at MAX; with 5998 entities and a draw of 10, only 2 are queued.
                int numToCreate = r.NextInt(MIN_CREATE_DESTROY, MAX_CREATE_DESTROY); 
                for (int i = 0; i < numToCreate; ++i)
                {
                    if (entities.Length >= MAX_NUM_OF_ENTITIES)
                    {
                        break;
                    }

                    // For a creation entry, entityToRemove is left at its default value.
                    EntityCreateDestroy createDestroy = new EntityCreateDestroy();
                    createDestroy.descToCreate = CreateRandomPhysicsDesc(r);
                    // The slot is reserved now at the current length, and the placeholder appended
                    // below is overwritten later by CreateDestroyJob.
                    createDestroy.createIndex = entities.Length;
                    list.Add(createDestroy);
                    //add a dummy entry
                    entities.Add(PhysicsEntity.invalid);
                }
                // Shuffles with the same generator, so destroys and creates are interleaved. The
                // shuffled position of each entry becomes CreateDestroyJob's index.
                GGUtil.Containers.NativeContainerExtensions.Randomize(list, r);
            }
        }

        /// <summary>
        /// Turns each list entry into one enqueued destroy or create, passing the entry's list
        /// index along with the command.
        /// </summary>
        [BurstCompile]
        private struct CreateDestroyJob : IJobParallelForDefer
        {
            public PhysicsCreationBuffer createBuffer;
            public PhysicsDestructionBuffer destroyBuffer;
            /// <summary>
            /// Writes go to createIndex rather than the job index. These slots are distinct because
            /// each one was reserved by a separate append.
            /// </summary>
            [NativeDisableParallelForRestriction] public NativeList<PhysicsEntity> entities;
            [ReadOnly] public NativeList<EntityCreateDestroy> list;
            public void Execute(int index)
            {
                var entry = list[index];
                //have to do this at creation time cuz we don't make the entity immediately
                if (entry.entityToRemove != PhysicsEntity.invalid)
                {
                    destroyBuffer.EnqueueDestroyEntity(entry.entityToRemove, index);
                }
                else
                {
                    var descToCreate = entry.descToCreate;
                    var createDesc = new NativeCreatePhysicsEntityDesc(descToCreate, Allocator.Temp);
                    var entity = createBuffer.CreateEntity(createDesc, index);
                    // Replaces the PhysicsEntity.invalid placeholder with the handle returned by
                    // the creation buffer.
                    entities[entry.createIndex] = entity;
                }
            }
        }

        /// <summary>
        /// Random is a struct taken by value, so draws made here do not advance the caller's
        /// generator.
        /// </summary>
        private static PhysicsEntityDesc CreateRandomPhysicsDesc(Random r)
        {
            var physicsEntityDesc = new PhysicsEntityDesc();
            // invMass lies in (0.1, 2]; a drawn mass of 4 gives 0.25.
            physicsEntityDesc.invMass = 1f / r.NextFloat(0.5f, 10f);
            physicsEntityDesc.drag = r.NextFloat(0.5f, 10f);
            physicsEntityDesc.friction = r.NextFloat(0f, 1f);
            physicsEntityDesc.isKinematic = true;
            physicsEntityDesc.isSleepable = true;
            physicsEntityDesc.collisionData = new ColliderData();
            // NextInt(3) + 1 gives 1, 2 or 3, so the cast chooses among three collider type
            // values.
            physicsEntityDesc.collisionData.type = (ColliderType) (r.NextInt(3) + 1);
            
            if (physicsEntityDesc.collisionData.type == ColliderType.Box)
            {
                // Only boxes get a rotation, from 0 to 90 degrees.
                physicsEntityDesc.collisionData.rotation = GGUtil.Math.spinor.FromDegrees(r.NextFloat(0, 90));
                physicsEntityDesc.collisionData.size = new Unity.Mathematics.float2(r.NextFloat(0.5f, 2f), r.NextFloat(0.5f, 2f));
            }
            else if (physicsEntityDesc.collisionData.type == ColliderType.Circle)
            {
                // Circles use a single drawn value for both size components.
                physicsEntityDesc.collisionData.size = new Unity.Mathematics.float2(1.0f, 1.0f) * r.NextFloat(0.5f, 2f);
            }
            else
            {
                physicsEntityDesc.collisionData.size = new Unity.Mathematics.float2(r.NextFloat(0.5f, 2f), r.NextFloat(0.5f, 2f));

            }

            return physicsEntityDesc;
        }

        /// <summary>
        /// Orders by index alone; createdEntity plays no part in the comparison.
        /// </summary>
        private struct CreatedEntity : IComparable<CreatedEntity>
        {
            public GGPhys.PhysicsEntity createdEntity;
            public int index;
            
            public int CompareTo(CreatedEntity other)
            {
                return index.CompareTo(other.index);
            }
        }
    }
}
