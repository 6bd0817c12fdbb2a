/*
 * Builds a world by registering its ECS systems and groups in a fixed list, then names the
 * components that feed the world checksum. AddWorldSystems and AddComponentsToChecksum are the
 * GameWorld overrides this class supplies.
 */
using System;
using GGECS;
using GGNet;
using GGNet.Server;
using WorldGun;
using Object = UnityEngine.Object;

public class CJTestWorld : GameWorld
{
    protected override void AddWorldSystems()
    {
        // Registration starts with the create group and the ground, health and entity creation
        // systems; the order below is the order in which AddSystem receives them.
        AddSystem<DefaultWorldCreateGroup>();
        AddSystem<GroundSystem>();
        AddSystem<HealthSystem>();
        AddSystem<CreateEntitySystem>();
        AddSystem<PlayerAimSystem>();
        AddSystem<WorldCreateEntityDescDatabaseSystem>();
        AddSystem<WorldCreateEntityDescModSystem>();
        AddSystem<WorldFrameDataSystem>();
        AddSystem<InputSystem>();
        AddSystem<PlayerSystemGroup>();
        AddSystem<PlayerInputCmdSystem>();
        AddSystem<PhysicsDatabaseBufferSystem>();
        AddSystem<NetworkEntitySystem>();
        AddSystem<EntityParameterUpdateSystem>();
        AddSystem<TimedLifetimeSystem>();
        AddSystem<AIGroup>();
        AddSystem<PlayerSystem>();
        AddSystem<DashSystem>();
        AddSystem<SustainedForceSystem>();
        AddSystem<PhysicsGroup>();
        AddSystem<EntityRescueSystem>();
        AddSystem<ActivatedChunksDatabaseSystem>();
        AddSystem<SimulationChunkSystem>();
        AddSystem<PresentationGroup>();
        AddSystem<UpdatePhysicsFromTileSystem>();
        AddSystem<SpeedMovementSystem>();
        AddSystem<ProjectileGroup>();
        AddSystem<ImpactsGroup>();
        AddSystem<DefaultInventoryWorldSystemGroup>();
        AddSystem<WorldInteractionSystemGroup>();
        AddSystem<EntitiesOccupyingSystem>();
        AddSystem<WorldGunGroup>();
        AddSystem<GroundOccupiedTileColliderSystem>();

        AddSystem<LiquidGroup>();
        AddSystem<ElectricityGroup>();
        AddSystem<TemperatureGroup>();

        AddSystem<DeathContextClearSystem>();
        AddSystem<MapSystemGroup>();
        AddSystem<WorldDeathGroup>();
        AddSystem<FlinchSystem>();
        AddSystem<FlinchImpactSystem>();

        // AIDebugLogSystem is registered so that AI states holding DebugLogState write ENTER and
        // EXIT lines to the Unity log.
        AddSystem<AIDebugLogSystem>();

        // PhysicsDatabaseBufferSystem and NetworkEntitySystem are requested a second time here,
        // after the simulation systems and before the presentation systems; how a repeated type is
        // handled is up to AddSystem.
        AddSystem<PhysicsDatabaseBufferSystem>();
        AddSystem<NetworkEntitySystem>();
        AddSystem<GameObjectSystem>();
        AddSystem<SyncPositionsFromUnityTransforms>();
        AddSystem<TileFirePresentationsSystem>();
        AddSystem<TileColdVisualSystem>();
        AddSystem<TileWettablePresentationsSystem>();
        AddSystem<TileOilPresentationsSystem>();
        AddSystem<TileSteamedVisualsSystem>();
        AddSystem<DisplayLightningSpreadSystem>();
        AddSystem<EntityFireVisualsSystem>();
        AddSystem<VisualShowProjectileTargetSystem>();
        AddSystem<VisualShowHealthTargetedSystem>();
        AddSystem<VisualShowArmorIconSystem>();
        AddSystem<TilePresentationSystem>();
        AddSystem<ShowHideGameObjectWithWorldSystem>();
        AddSystem<WorldAudioSystemsGroup>();
    }

    /// <summary>
    /// Registers five component types for the checksum: position, health, temperature element,
    /// water liquid and network entity. This world registers no other component types.
    /// </summary>
    protected override void AddComponentsToChecksum()
    {
        // Don't add TilePhysicsVisualLinkComp since no Unity types should thus be involved
        AddChecksumComponent<PositionComp>();
        AddChecksumComponent<HealthComp>();
        AddChecksumComponent<ElementalComp<TemperatureElement>>();
        AddChecksumComponent<LiquidComp<WaterLiquid>>();
        AddChecksumComponent<NetworkEntityComp>();
    }
}
