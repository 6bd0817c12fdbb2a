/*
 * Builds a test game world from simulation, database, network, post-process, presentation and
 * audio systems. Its checksum covers only entity positions and tile positions.
 */
using WorldGun;

public class EdTestWorld : GameWorld
{
    protected override void AddWorldSystems()
    {
        // World creation, ground, health and entity creation and spawning come first in the list.
        AddSystem<DefaultWorldCreateGroup>();
        AddSystem<GroundSystem>();
        AddSystem<HealthSystem>();
        AddSystem<CreateEntitySystem>();
        AddSystem<EntitySpawnerSystem>();
        AddSystem<PlayerAimSystem>();

        // desc db
        AddSystem<WorldCreateEntityDescDatabaseSystem>();
        AddSystem<WorldCreateEntityDescModSystem>();
        AddSystem<WorldRecipeGroup>();
        AddSystem<WorldFrameDataSystem>();

        AddSystem<PersistentDataSystem>();

        AddSystem<LootTableDatabaseSystem>();
        AddSystem<EntityTableDatabaseSystem>();

        AddSystem<WorldPortalGroup>();

        AddSystem<DefaultTutorialSystemGroup>();

        AddSystem<InputSystem>();

        // Player command systems take input-driven commands such as repairs and build recipes.
        AddSystem<PlayerSystemGroup>();
        AddSystem<PlayerInputCmdSystem>();
        AddSystem<RepairStructureCmdSystem>();
        AddSystem<SetBuildRecipeCmdSystem>();
        AddSystem<PhysicsDatabaseBufferSystem>();
        AddSystem<NetworkEntitySystem>();
        AddSystem<EntityParameterUpdateSystem>();
        AddSystem<TimedLifetimeSystem>();
        AddSystem<AIGroup>();
        AddSystem<PlayerSystem>();
        AddSystem<DashSystem>();
        AddSystem<ReloadSystem>();
        AddSystem<SustainedForceSystem>();

        // Physics group, followed by rescue and chunk activation systems.
        AddSystem<PhysicsGroup>();
        AddSystem<EntityRescueSystem>();

        AddSystem<ActivatedChunksDatabaseSystem>();
        AddSystem<SimulationChunkSystem>();
        AddSystem<ChunkTimeSystem>();

        AddSystem<WorldFrameDataSystem>();

        AddSystem<PresentationGroup>();

        AddSystem<UpdatePhysicsFromTileSystem>();

        AddSystem<SpeedMovementSystem>();

        // Projectile, impact and status effect groups.
        AddSystem<ProjectileGroup>();
        AddSystem<ImpactsGroup>();
        AddSystem<StatusEffectsGroup>();

        AddSystem<DefaultInventoryWorldSystemGroup>();


        AddSystem<WorldInteractionSystemGroup>();
        AddSystem<WorldTeleportSystemGroup>();
        AddSystem<QuestWorldSystemGroup>();

        AddSystem<EntitiesOccupyingSystem>();

        AddSystem<WorldGunGroup>();

        AddSystem<GroundOccupiedTileColliderSystem>();
        AddSystem<ChaosWorldGroup>();
        AddSystem<TileChangeSystem>();
        AddSystem<TileSlowSystem>();

        // Tile-based spread of liquid, electricity, poison and temperature.
        AddSystem<LiquidGroup>();
        AddSystem<ElectricityGroup>();
        AddSystem<PoisonGroup>();
        AddSystem<TemperatureGroup>();

        AddSystem<WorldDeathGroup>();

        AddSystem<FlinchSystem>();
        AddSystem<FlinchImpactSystem>();

        AddSystem<FactionsDataSystem>();
        AddSystem<DropArcanaBufferSystem>();

        AddSystem<StunSystem>();
        AddSystem<FearSystem>();
        AddSystem<ChilledElementalEffectSystem>();

        AddSystem<DeathContextSystem>();
        AddSystem<LaserEntityHitDatabaseBufferSystem>();

        // Network
        AddSystem<PhysicsDatabaseBufferSystem>();
        AddSystem<NetworkEntitySystem>();

        // post process
        AddSystem<PlayersLoadPostProcessSystem>();
        AddSystem<ResetAIPostProcessSystem>();

        // From here the systems cover game objects, tile and entity visuals, audio and the map.
        AddSystem<GameObjectSystem>();
        AddSystem<SyncPositionsFromUnityTransforms>();

        AddSystem<TileFirePresentationsSystem>();
        AddSystem<TileColdVisualSystem>();
        AddSystem<TileWettablePresentationsSystem>();
        AddSystem<TilePoisonLiquidPresentationsSystem>();
        AddSystem<TileOilPresentationsSystem>();
        AddSystem<TileChaosPresentationsSystem>();
        AddSystem<TileFrozenPresentationSystem>();

        AddSystem<TileFireVisualsSystem>();
        AddSystem<TileSteamedVisualsSystem>();
        AddSystem<DisplayLightningSpreadSystem>();

        AddSystem<EntityVisualEffectSystemGroup>();

        AddSystem<VisualShowProjectileTargetSystem>();
        AddSystem<VisualShowHealthTargetedSystem>();
        AddSystem<VisualShowArmorIconSystem>();
        
        AddSystem<VisualShowBuildTargetSystem>();
        AddSystem<TilePresentationSystem>();

        AddSystem<TileSkirtVisualsSystem>();
        AddSystem<TileCliffVisualsSystem>();
        AddSystem<ShowHideGameObjectWithWorldSystem>();

        AddSystem<WorldAudioSystemsGroup>();
        AddSystem<DeathContextClearSystem>();

        AddSystem<MapSystemGroup>();
        AddSystem<PointLightVisualSystem>();

        AddSystem<WorldBehaviourSystem>();

        AddSystem<GenericCreationPoofSystem>();

        AddSystem<ForceComboVisualSystem>();

        AddSystem<QuestOnInteractionSystem>();

        // Test-only systems for tile colouring and creating test entities.
        AddSystem<TestSetTileColorSystem>();
        AddSystem<GameplayTests.CreateTestEntityCmdSystem>();
    }

    /// <summary>
    /// Only these two component types are registered for this world's checksum. The checksum
    /// therefore changes only when an entity's position or tile position differs.
    /// </summary>
    protected override void AddComponentsToChecksum()
    {
        AddChecksumComponent<PositionComp>();
        AddChecksumComponent<TilePositionComp>();
    }
}
