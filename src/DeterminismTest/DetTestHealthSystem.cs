/*
 * Builds a pool of entities that have health, then each frame randomly damages, heals and ignites
 * them. World creation completes the incoming handle and resolves an archetype with HealthComp. A
 * single job then gives each entity a random max health, drawn from NextInt(100, 1000), and starts
 * it at full health. Each update chains three jobs in a fixed order: damage, heal, then fire. Each
 * job rolls a per-entity chance from a seed built from system id, game frame and entity index, so
 * the same frame always gives the same outcome. Damage and heal go out as triggers; fire goes
 * through an entity command buffer.
 */
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;
using GGECS;
using GGECS.Systems;
using GGECS.Triggers;
using GGWorldGen;
using GGUtil.ComponentCollection;
using GGUtil.Math;

namespace DeterminismTest
{
    public class DetTestHealthGameData : GameData
    {
        /// <summary>
        /// Number of health entities built at world creation; 1000 unless overridden.
        /// </summary>
        public int numToCreate = 1000;
    }
    
    public class DetTestHealthSystem : JobComponentSystemWithData<DetTestHealthGameData>, IWorldCreator
    {
        private DefaultEntityQuery _healthQuery;
        private DefaultEntityQuery _fireQuery;

        protected override void OnCreate()
        {
            // Damage and heal visit every entity with HealthComp.
            _healthQuery = CreateDefaultEntityQuery(CompType.ReadOnly<HealthComp>());
            // Excludes entities that already have IsOnFireComp, so burning entities are not picked
            // again for ignition.
            _fireQuery = CreateDefaultEntityQuery(CompType.ReadOnly<HealthComp>(), CompType.Exclude<IsOnFireComp>());
            UsesWorldTransaction();
            UsesBuffer<EntityCommandBuffer>();
            UsesTrigger<DamageTrigger>();
            UsesTrigger<HealTrigger>();
        }
        
        public JobHandle ScheduleCreateWorld(GeneratedWorld worldToCreate, CreateWorldSettings settings, JobHandle handle)
        {
            //Need to sync before creating archetype
            handle.Complete();
            var archetypeDesc = new EntityArchetypeDesc(typeof(HealthComp));
            // The archetype is fetched on the main thread, after the sync above, and handed to the
            // job by value.
            var archetype = entityManager.GetArchetype(archetypeDesc);
            
            handle = new CreateEntitiesJob
            {
                numToCreate = data.numToCreate,
                archetype = archetype,
                systemId = systemId,
                transaction = GetWorldTransaction()
            }.Schedule(handle);

            return handle;
        }

        protected override JobHandle OnUpdate(JobHandle handle)
        {
            // Each job is scheduled on the previous handle, so damage, heal and fire run one after
            // another in that order every frame.
            var damageJob = new RandomDamageJob() { systemId = systemId, gameFrame = TimeUtil.gameFrame, triggerBuffer = GetTriggerBuffer<DamageTrigger>() };
            handle = ForEachScheduler.Schedule(ref damageJob, _healthQuery, handle);
            var healJob = new RandomHealJob() { systemId = systemId, gameFrame = TimeUtil.gameFrame, triggerBuffer = GetTriggerBuffer<HealTrigger>() };
            handle = ForEachScheduler.Schedule(ref healJob, _healthQuery, handle);
            var fireJob = new SetOnFireJob() { systemId = systemId, gameFrame = TimeUtil.gameFrame, buffer = GetBuffer<EntityCommandBuffer>() };
            handle = ForEachScheduler.Schedule(ref fireJob, _fireQuery, handle);

            return handle;
        }
        
        [BurstCompile]
        private struct CreateEntitiesJob : IJob
        {
            public int numToCreate;
            public EntityArchetype archetype;
            public int systemId;
            public EntityManagerTransaction transaction;

            public void Execute()
            {
                for (var i = 0; i < numToCreate; i++)
                {
                    var entity = transaction.CreateEntity(archetype);
                    // Seeded from system id and loop index, so the same count gives the same max
                    // healths on every run.
                    var random = MathUtil.GetRandom(systemId, i);
                    // Max health is stored on the shared component and current health on
                    // HealthComp; both start equal, so every entity begins at full health.
                    HealthSharedComp h = new HealthSharedComp
                    {
                        baseMaxHealth = random.NextInt(100,1000)
                    };
                    HealthComp c = new HealthComp
                    {
                        currentHealth = h.baseMaxHealth
                    };
                    // The shared component is added because the archetype holds only HealthComp;
                    // SetComponent then fills the HealthComp the archetype already has.
                    transaction.AddSharedComponent(entity, h);
                    transaction.SetComponent(entity, c);
                }
            }
        }
        
        [BurstCompile]
        private struct RandomDamageJob : IJobForEach
        {
            public int systemId;
            public long gameFrame;
            public TriggerCommandBuffer<DamageTrigger> triggerBuffer;

            public void Execute(ECSEntity entity, int index)
            {
                // Damage and fire use the same seed arguments for each entity and frame, so their
                // first rolls match: an entity that gets damaged is also set alight in that same
                // frame. Heal seeds in another order, so its rolls differ.
                var random = MathUtil.GetRandom(systemId, MathUtil.GetRandomSeed(gameFrame), index);
                // Passes on two of the ten possible rolls, about one entity in five per frame.
                if (random.NextInt(0, 10) < 2)
                {
                    // The amount is the generator's second draw, after the chance roll, so it
                    // depends on the same seed: NextInt(1, 10).
                    var amount = random.NextInt(1, 10);
                
                    DamageTrigger t = new DamageTrigger
                    {
                        damageAmount = amount
                    };
                    triggerBuffer.EnqueueTrigger(entity, t, index);
                }
            }
        }
        
        [BurstCompile]
        private struct RandomHealJob : IJobForEach
        {
            public int systemId;
            public long gameFrame;
            public TriggerCommandBuffer<HealTrigger> triggerBuffer;

            public void Execute(ECSEntity entity, int index)
            {
                var random = MathUtil.GetRandom(MathUtil.GetRandomSeed(gameFrame), systemId, index);
                if (random.NextInt(0, 10) < 2)
                {
                    // Drawn after the chance roll, with the same range as damage.
                    var amount = random.NextInt(1, 10);
                
                    HealTrigger t = new HealTrigger
                    {
                        healAmount = amount
                    };
                    triggerBuffer.EnqueueTrigger(entity, t, index);
                }
            }
        }

        
        [BurstCompile]
        private struct SetOnFireJob : IJobForEach
        {
            public int systemId;
            public long gameFrame;
            public EntityCommandBuffer buffer;

            public void Execute(ECSEntity entity, int index)
            {
                var random = MathUtil.GetRandom(systemId, MathUtil.GetRandomSeed(gameFrame), index);
                if (random.NextInt(0, 10) < 2)
                {
                    // Gives the entity a tiny nonzero temperature amount alongside the
                    // IsOnFireComp tag.
                    var e = new ElementalComp<TemperatureElement>()
                    {
                        compAmount = math.EPSILON
                    };
                    
                    // Both components are only queued here; they are added when the buffer plays
                    // back, so the entity still matches _fireQuery until then.
                    buffer.EnqueueAddComponent(entity, e, index);
                    buffer.EnqueueAddComponent<IsOnFireComp>(entity, index);
                }
            }
        }
    }
}
