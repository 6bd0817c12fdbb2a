/// <summary>
/// Builds the persistent world for the determinism test by registering its systems. These cover
/// world reset, player info, persistent entities and elapsed time, the inventory group, the data
/// and description database systems, quest, stats, test settings, AI, tutorial and world-generation
/// data. The checksum override registers no components of its own.
/// </summary>
public class DeterminismTestPersistentWorld : GameWorld
{
    protected override void AddWorldSystems()
    {
        AddSystem<PersistentWorldResetSystem>();

        AddSystem<PlayersInfoSystem>();
        AddSystem<PersistentEntitySystem>();
        AddSystem<ElapsedTimeSystem>();

        AddSystem<DetTestInventorySystemGroup>();

        // Data Systems
        AddSystem<ArcanaDataSystem>();
        AddSystem<TutorialFlagsBufferSystem>();

        // Desc Database
        AddSystem<CreateEntityDescModSystem>();
        AddSystem<CreateEntityDescDatabaseSystem>();
        AddSystem<ProjectileDescSystem>();
        AddSystem<RecipeDescDatabaseSystem>();
        AddSystem<RecipeListDatabaseSystem>();
        AddSystem<RecipeDatabaseSystem>();
        AddSystem<StatusEffectDescDatabaseSystem>();
        AddSystem<DebugNameDatabaseSystem>();
        AddSystem<AudioDatabaseSystem>();
        AddSystem<UniverseFlagDatabaseSystem>();
        AddSystem<PersistentDialogueSystemGroup>();
        AddSystem<BrokenPortalDatabaseSystem>();
        AddSystem<CorpseDatabaseSystem>();
        AddSystem<ChaosDatabaseSystem>();
        AddSystem<CalendarDatabaseSystem>();

        AddSystem<QuestDeterminismTestPersistentSystemGroup>();

        AddSystem<StatsDatabaseSystem>();

        // Test Settings
        AddSystem<TestSettingsDataSystem>();

        AddSystem<AIPersistentGroup>();

        AddSystem<TutorialDataSystem>();
        AddSystem<PersistentWorldGenDataSystem>();
    }

    protected override void AddComponentsToChecksum()
    {
    }
}
