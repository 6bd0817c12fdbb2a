/*
 * Assembles the determinism test world. It registers world-creation systems, databases, the test
 * drivers that randomize state, and the regular simulation groups. It then names the component
 * types whose data goes into checksums. Systems are added in the order written, so where a new
 * line goes decides its place relative to the others.
 */
using GGAI;
using GGECS;
using GGNet.Netcode;
using GGPhys.Collision;
using GGUtil.Math;
using GGUtil.Misc;
using GGWizGun.StandardLevels;
using GGWizGun.StandardScripts;
using GGWorldGen;
using WorldGun;
using Unity.Mathematics;

namespace DeterminismTest
{
    public class DeterminismTestWorld : GameWorld
    {
        protected override void AddWorldSystems()
        {
            AddSystem<GGWorldGen.DefaultWorldCreateGroup>();
            // Spawns the prefab entities while the world is generated.
            AddSystem<CreateEntitiesInWorldSystem>();
            AddSystem<DetTestHandleShootersSystem>();
            AddSystem<DetTestInventorySystem>();
            AddSystem<DetTestHealthSystem>();
            AddSystem<EntityTableDatabaseSystem>();
            AddSystem<LootTableDatabaseSystem>();
            AddSystem<WorldElapsedTimeSystem>();
            AddSystem<WorldCalendarDatabaseSystem>(); //not needed but.. might as well
            AddSystem<GroundSystem>();
            AddSystem<HealthSystem>();
            AddSystem<DamageEventSystem>();
            AddSystem<CreateEntitySystem>();
            AddSystem<WorldRecipeGroup>();
            AddSystem<PersistentDataSystem>();
            AddSystem<WorldArcanaDataSystem>();
            AddSystem<WorldDebugEntityNameDatabaseSystem>();
            AddSystem<WorldUniverseFlagDatabaseSystem>();
            AddSystem<TimelineDatabaseSystem>();
            AddSystem<WorldBrokenPortalDatabaseSystem>();
            
            //determinism
            AddSystem<ChaosDetTestWorldGroup>();
            AddSystem<StaticPathfindingObstacleSystem>();
            AddSystem<WorldStatsDatabaseSystem>();
            AddSystem<WorldCorpseDatabaseSystem>();
            
            AddSystem<DetTestSimulationUpdateSystemsGroup>();
            AddSystem<DetTestApplyTemperatureSystem>();
            // The liquid drivers, the physics pusher and the spell spawner randomize state each
            // frame before the simulation groups listed below them.
            AddSystem<DetTestApplyWaterSystem>();
            AddSystem<DetTestApplyOilSystem>();
            AddSystem<DetTestApplyChaosSystem>();
            // Creates, destroys and pushes physics entities every frame.
            AddSystem<CreatePushPhysicsEntitiesSystem>();
            // Spawns 20 projectiles with random impacts every frame.
            AddSystem<CastSpellsSystem>();
            AddSystem<WorldPlayersInfoSystem>();
            AddSystem<GGECS.Unity.PlayerSystem>();//gets physics buffer
            AddSystem<PhysicsGroup>();
            AddSystem<SpeedMovementSystem>();
            AddSystem<ProjectileGroup>();
            AddSystem<DeterminismGunGroup>();
            AddSystem<DetTestShootSemiGunTriggerSystem>();
            AddSystem<DetTestShootAutoGunSystem>();//just shoots
            AddSystem<DetTestMeleeTriggerSystem>();
            AddSystem<DialogueSystemGroup>();
            AddSystem<EntitiesOccupyingSystem>();
            AddSystem<DetTestWorldInventorySystemGroup>();
            AddSystem<QuestDeterminismTestSystemGroup>();
            AddSystem<ElectricityGroup>();
            AddSystem<PoisonGroup>();
            AddSystem<TemperatureGroup>();
            AddSystem<WaterEvaporationSystem>();
            AddSystem<OilEvaporationSystem>();
            AddSystem<ChaosEvaporationSystem>();
            AddSystem<EntitySpreadLiquidSystem>();
            AddSystem<GroundSpreadLiquidSystem>();
            AddSystem<DeterminismDeathGroup>();
            AddSystem<ImpactsGroup>();
            AddSystem<DetTestWorldStatusEffectGroup>();//random status effects
            AddSystem<NumberTableSystem>();
            AddSystem<FactionsDataSystem>();
            AddSystem<ChunkTimeSystem>();
            AddSystem<WorldFrameDataSystem>();
            AddSystem<DeathContextSystem>();
            AddSystem<HitContextDatabaseSystem>();
            AddSystem<DropArcanaBufferSystem>();
            AddSystem<LootTableDatabaseSystem>();
            AddSystem<DeathContextClearSystem>();
            AddSystem<DetTestMapSystemGroup>();
            AddSystem<EntityParameterUpdateSystem>();
            AddSystem<EntityParameterFlushSystem>();
            AddSystem<PhysicsDatabaseBufferSystem>();
            AddSystem<NetworkEntitySystem>();
            AddSystem<PlayerTargetedBufferSystem>();
            AddSystem<SwitchTargetToNegativeEffectSourceSystem>();
            AddSystem<AggressionDebugDatabaseBufferSystem>();
            
            // PositionComp and the liquid components changed by the test drivers above are among
            // the checksummed types, along with temperature, poison, health and tile position.
            AddChecksumComponent<PositionComp>();
            AddChecksumComponent<TilePositionComp>();
            AddChecksumComponent<HealthComp>();
            AddChecksumComponent<ElementalComp<TemperatureElement>>();
            AddChecksumComponent<LiquidComp<WaterLiquid>>();
            AddChecksumComponent<LiquidComp<OilLiquid>>();
            AddChecksumComponent<LiquidComp<PoisonLiquid>>();
            AddChecksumComponent<LiquidComp<ChaosLiquid>>();      
          
            AddSystem<WorldTestSettingsDataSystem>();
        }

        /// <summary>
        /// Left empty; the checksum components are registered in AddWorldSystems.
        /// </summary>
        protected override void AddComponentsToChecksum()
        {
          
        }
    }
}
