/*
 * Builds a world by registering ECS systems and groups in a fixed list, and registers no checksum
 * components. The PhysicsGroup alias makes that name resolve to WorldGun.PhysicsGroup, and
 * PhysicsDatabaseBufferSystem is named through its WorldGun namespace.
 */
using GGECS;
using GGNet;
using PhysicsGroup = WorldGun.PhysicsGroup;

public class DorvodorTestWorld : GameWorld
{
    protected override void AddWorldSystems()
    {
        AddSystem<DefaultWorldCreateGroup>();
        AddSystem<GroundSystem>();
        AddSystem<HealthSystem>();
        AddSystem<CreateEntitySystem>();
        // EntitySpawnerSystem, the recipe group, persistent data and the loot table database are
        // registered here, beside entity creation and the entity description systems.
        AddSystem<EntitySpawnerSystem>();
        AddSystem<PlayerAimSystem>();
        AddSystem<WorldCreateEntityDescDatabaseSystem>();
        AddSystem<WorldCreateEntityDescModSystem>();
        AddSystem<WorldRecipeGroup>();
        AddSystem<WorldFrameDataSystem>();
        AddSystem<PersistentDataSystem>();
        AddSystem<LootTableDatabaseSystem>();
        AddSystem<InputSystem>();
        AddSystem<PlayerSystemGroup>();
        AddSystem<PlayerInputCmdSystem>();
        // RepairStructureCmdSystem follows PlayerInputCmdSystem, and ReloadSystem sits between
        // DashSystem and SustainedForceSystem.
        AddSystem<RepairStructureCmdSystem>();
        AddSystem<WorldGun.PhysicsDatabaseBufferSystem>();
        AddSystem<NetworkEntitySystem>();
        AddSystem<EntityParameterUpdateSystem>();
        AddSystem<TimedLifetimeSystem>();
        AddSystem<AIGroup>();
        AddSystem<PlayerSystem>();
        AddSystem<DashSystem>();
        AddSystem<ReloadSystem>();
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
        AddSystem<StatusEffectsGroup>();
        AddSystem<DefaultInventoryWorldSystemGroup>();
        AddSystem<WorldInteractionSystemGroup>();
        AddSystem<WorldTeleportSystemGroup>();
        AddSystem<EntitiesOccupyingSystem>();
        AddSystem<WorldGunGroup>();
        AddSystem<GroundOccupiedTileColliderSystem>();

        // The elemental groups here include the chaos and poison groups alongside liquid,
        // electricity and temperature.
        AddSystem<ChaosWorldGroup>();
        AddSystem<LiquidGroup>();
        AddSystem<ElectricityGroup>();
        AddSystem<PoisonGroup>();
        AddSystem<TemperatureGroup>();

        AddSystem<WorldDeathGroup>();
        AddSystem<FlinchSystem>();
        AddSystem<FlinchImpactSystem>();

        // Factions data, arcana drops, stun, fear and death context systems are registered after
        // the death group and the flinch systems.
        AddSystem<FactionsDataSystem>();

        AddSystem<DropArcanaBufferSystem>();
        AddSystem<StunSystem>();
        AddSystem<FearSystem>();
        AddSystem<DeathContextSystem>();

        // PhysicsDatabaseBufferSystem and NetworkEntitySystem are requested a second time. The
        // players-load and AI-reset post-process systems follow them, and the presentation systems
        // come after those.
        AddSystem<WorldGun.PhysicsDatabaseBufferSystem>();
        AddSystem<NetworkEntitySystem>();
        AddSystem<PlayersLoadPostProcessSystem>();
        AddSystem<ResetAIPostProcessSystem>();
        AddSystem<GameObjectSystem>();
        AddSystem<SyncPositionsFromUnityTransforms>();
        AddSystem<TileFirePresentationsSystem>();
        AddSystem<TileColdVisualSystem>();
        AddSystem<TileWettablePresentationsSystem>();
        AddSystem<TilePoisonLiquidPresentationsSystem>();
        AddSystem<TileOilPresentationsSystem>();
        AddSystem<TileFireVisualsSystem>();
        AddSystem<TileSteamedVisualsSystem>();
        AddSystem<DisplayLightningSpreadSystem>();
        AddSystem<EntityFireVisualsSystem>();
        AddSystem<VisualShowProjectileTargetSystem>();
        AddSystem<VisualShowHealthTargetedSystem>();
        AddSystem<VisualShowArmorIconSystem>();
        AddSystem<TilePresentationSystem>();
        AddSystem<ShowHideGameObjectWithWorldSystem>();
        AddSystem<WorldAudioSystemsGroup>();
        // DeathContextClearSystem and MapSystemGroup come last in this world's list, after the
        // audio group.
        AddSystem<DeathContextClearSystem>();
        AddSystem<MapSystemGroup>();
    }

    /// <summary>
    /// Adds no components, so this world registers nothing for the checksum; the comments below
    /// name what is kept out and why.
    /// </summary>
    protected override void AddComponentsToChecksum()
    {
        // Don't add TilePhysicsVisualLinkComp since no Unity types should thus be involved

        // AI components should not be added to CheckSum as non-determinism could occur else now that persistence is tied to activation
    }
}
