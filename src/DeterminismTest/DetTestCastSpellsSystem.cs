/*
 * Spawns 20 projectile entities per frame through the entity command buffer. Each is built from a
 * prefab-derived description that always includes an ImpactorComp, created lazily on the first
 * update and kept until OnDestroy. One generator, seeded from systemId and the frame, is advanced
 * for every projectile in a fixed order: speed, effectiveness, lifetime, heading, position, impact
 * kind, then that kind's own values. Adding or moving a draw therefore shifts every value that
 * follows it.
 */
using GGECS;
using GGECS.Systems;
using GGECS.Unity;
using GGUtil.Math;
using GGUtil.Misc;
using GGWizGun.StandardLevels;
using GGWizGun.StandardScripts;
using UnityEngine;
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;
using Random = Unity.Mathematics.Random;

namespace DeterminismTest
{
    /// <summary>
    /// Holds the prefab that CastSpellsSystem turns into its entity description.
    /// </summary>
    public class CastSpellsGameData : GameData
    {
        public GameObject spellPrefab;
    }

    public class CastSpellsSystem : JobComponentSystemWithData<CastSpellsGameData>
    {
        private NativeCreateEntityDesc _desc;
        private float _worldSize;
      
        protected override void OnCreate()
        {
            // Declares use of the entity command buffer that OnUpdate fetches with GetBuffer.
            UsesBuffer<GGECS.Systems.EntityCommandBuffer>();
        }

        protected override void OnStart()
        {
            // Read once at start; OnUpdate passes half of it to the job.
            _worldSize = GameDataCache.GetGameData<DetTestSpaceData>(this).worldSize;
        }

        protected override void OnDestroy()
        {
            // _desc exists only if OnUpdate has run at least once.
            if (_desc.isCreated)
            {
                _desc.Dispose();
            }
        }

        protected override JobHandle OnUpdate(JobHandle handle)
        {
            // Built once with persistent allocation. ImpactorComp is added when missing because
            // every spawned entity gets one set below.
            if (!_desc.isCreated)
            {
                _desc = data.spellPrefab.GetComponent<ECSGameObject>().CreateEntityDesc(GameUniverse.mainWorld.world, Allocator.Persistent);
                if (!_desc.HasInArchetype<ImpactorComp>())
                {
                    _desc.AddToArchetype<ImpactorComp>();
                }
            }
          
            // The worldSize handed to the job is already halved; the job subtracts 50 and halves
            // it again.
            handle = new SpawnSpellsJob()
            {
                desc = _desc,
                gameFrame = TimeUtil.gameFrame,
                entityBuffer = GetBuffer<GGECS.Systems.EntityCommandBuffer>(),
                numToCreate = 20,
                worldSize = _worldSize / 2f,
                systemId = systemId,
                worldVersion = entityManager.worldVersion
            }.Schedule(handle);
          
            return handle;
        }

        [Unity.Burst.BurstCompile]
        private struct SpawnSpellsJob : IJob
        {
            public NativeCreateEntityDesc desc;
            public long gameFrame;
            public GGECS.Systems.EntityCommandBuffer entityBuffer;
          
            public int numToCreate;
            public float worldSize;
            
            public int systemId;
            public uint worldVersion;
            
            public void Execute()
            {
                var r = MathUtil.GetRandom(systemId, MathUtil.GetRandomSeed(gameFrame));
                for (int i = 0; i < numToCreate; ++i)
                {
                    // i is passed with every command for this entity.
                    var entity = entityBuffer.EnqueueCreateEntity(desc, i, worldVersion);
                    var proj = new ProjectileComp();
                    proj.inheritedMultipliers = ProjectileMultipliers.defaultMultipliers;
                    proj.baseSpeed = r.NextFloat(1f, 10f);
                    proj.baseEffectiveness = r.NextFloat(0f, 1f);
                    // Lifetime is drawn in seconds, from 0 to 4.5, and converted to frames by
                    // dividing by deltaTime. With deltaTime 1/60, 2 s becomes 120 frames, stored
                    // as a half.
                    proj.baseLifeFramesTotal = new half(r.NextFloat(0f, 4.5f) / TimeUtil.deltaTime);
                    entityBuffer.EnqueueSetComponent<ProjectileComp>(entity, proj, i);

                    var heading = new HeadingComp();
                    heading.heading = r.NextFloat2Direction();
                    entityBuffer.EnqueueSetComponent(entity, heading, i);
                    
                    var pos = new PositionComp();
                    // With _worldSize 200, worldSize here is 100 and halfSize is 25, so positions
                    // fall in [-25, 25) on each axis.
                    var halfSize = (worldSize - 50f) / 2f;
                    float2 xy = new float2(r.NextFloat(-halfSize, halfSize), r.NextFloat(-halfSize, halfSize));
                    pos.position = xy;
                    entityBuffer.EnqueueSetComponent(entity, pos, i);

                    var impactDesc = new ImpactDesc();
                    // NextInt(0, 6) yields 0..5, and 5 falls through to the oil branch.
                    var type = r.NextInt(0, 6);
                    if (type== 0)
                    {
                        AddElement<TemperatureElement>(ImpactType.TEMPERATURE, ref impactDesc, r.NextFloat(-50f, 50));
                    }
                    else if(type == 1)
                    {
                        // Jumps and oil fire level are drawn as bytes from 0 to 4; the distance
                        // and damage values are stored as halves.
                        var arc = new ImpactElectricArc()
                        {
                            jumps = (byte) r.NextInt(0, 5),
                            igniteOilFireLevel  = (byte) r.NextInt(0, 5),
                            igniteOilFireAmountWithinLevel = new Small01Range(r.NextFloat(0f, 1f)),
                            maxJumpDistance = new half(r.NextFloat(2f, 20f)),
                            initialDamage = new half(r.NextFloat(10f, 100)),
                            jumpDamage = new half(r.NextFloat(10f, 100)),
                            waterSpreadDistance = new half(r.NextFloat(2f, 20f))
                        };
                        impactDesc.Add(arc);
                    }
                    else if(type == 2)
                    {
                        AddElement<WaterLiquid>(ImpactType.WATER, ref impactDesc, r.NextFloat(0, 50));
                    }
                    else if(type == 3)
                    {
                        AddElement<PoisonLiquid>(ImpactType.POISON, ref impactDesc, r.NextFloat(0, 50));
                    }
                    else if(type == 4)
                    {
                        // stacksToApply and maxStacks are each drawn independently from 1 to 3.
                        var stacks = new ImpactPoisonStack()
                        {
                            stacksToApply = (short) r.NextInt(1, 4),
                            maxStacks = (short)r.NextInt(1, 4)
                        };
                        impactDesc.Add(stacks);
                    }
                    else
                    {
                        AddElement<OilLiquid>(ImpactType.OIL, ref impactDesc, r.NextFloat(0, 50));
                    }

                    // Carries whichever impact element the branch above added.
                    var comp = new ImpactorComp();
                    comp.desc = impactDesc;
                    entityBuffer.EnqueueSetComponent(entity, comp, i);
                }
            }

            /// <summary>
            /// Appends one ImpactApplier with the given type and potency to desc, which is passed
            /// by ref so the caller's description grows.
            /// </summary>
            private void AddElement<T>(ImpactType type, ref ImpactDesc desc, float potency) where T : struct, IApplied
            {
                var app = new ImpactApplier();
                app.potency = potency;
                app.type = type;
                desc.Add(app);
            }
        }
    }
}
