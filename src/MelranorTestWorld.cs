/*
 * Builds a world by registering ECS systems in a fixed list and naming four component types for
 * the checksum. Instead of a single AI group, it registers the aggression, follow, flee, wander,
 * aiming, shooting and pause AI systems one by one. It also uses the CreateEntityDesc systems
 * without the World prefix.
 */
using GGECS;
using PhysicsGroup = WorldGun.PhysicsGroup;

public class MelranorTestWorld : GameWorld
{
    protected override void AddWorldSystems()
    {
        AddSystem<DefaultWorldCreateGroup>();
        AddSystem<GroundSystem>();
        AddSystem<HealthSystem>();
        AddSystem<CreateEntitySystem>();
        AddSystem<PlayerAimSystem>();
        AddSystem<CreateEntityDescModSystem>();
        AddSystem<CreateEntityDescDatabaseSystem>();
        AddSystem<InputSystem>();
        AddSystem<PlayerSystemGroup>();
        AddSystem<PlayerInputCmdSystem>();
        // Fully qualified to the WorldGun namespace; the PhysicsGroup alias does the same for that
        // name.
        AddSystem<WorldGun.PhysicsDatabaseBufferSystem>();
        AddSystem<NetworkEntitySystem>();
        AddSystem<PlayerSystem>();
        AddSystem<PhysicsGroup>();
        AddSystem<ActivatedChunksDatabaseSystem>();
        AddSystem<SimulationChunkSystem>();
        AddSystem<UpdatePhysicsFromTileSystem>();
        AddSystem<SpeedMovementSystem>();
        AddSystem<ProjectileGroup>();
        AddSystem<ImpactsGroup>();
        AddSystem<WorldInteractionSystemGroup>();
        AddSystem<EntitiesOccupyingSystem>();
        AddSystem<WorldGunGroup>();

        AddSystem<LiquidGroup>();
        AddSystem<ElectricityGroup>();
        AddSystem<TemperatureGroup>();

        AddSystem<WorldDeathGroup>();

        // The AI systems are listed after the death group and before the second round of physics
        // buffer and network entity systems.
        AddSystem<UpdateAggressionSystem>();
        AddSystem<AIFollowPlayerSystem>();
        AddSystem<AIFleePlayerSystem>();
        AddSystem<AIWanderSystem>();
        AddSystem<AISetAimingSystem>();
        AddSystem<AIShootSemiProjectileSystem>();
        AddSystem<AIPauseSystem>();
        AddSystem<AggressionTargetParameterSystem>();

        // PhysicsDatabaseBufferSystem and NetworkEntitySystem are requested again, ahead of the
        // presentation systems.
        AddSystem<WorldGun.PhysicsDatabaseBufferSystem>();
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
    }

    /// <summary>
    /// Registers position, health, temperature element and water liquid, and leaves
    /// NetworkEntityComp out.
    /// </summary>
    protected override void AddComponentsToChecksum()
    {
        // Don't add TilePhysicsVisualLinkComp since no Unity types should thus be involved
        AddChecksumComponent<PositionComp>();
        AddChecksumComponent<HealthComp>();
        AddChecksumComponent<ElementalComp<TemperatureElement>>();
        AddChecksumComponent<LiquidComp<WaterLiquid>>();
    }
}
