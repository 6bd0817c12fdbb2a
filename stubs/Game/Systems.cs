// Stand-in for the game systems that the test worlds and groups only register: each is an empty
// system here (the worlds' order of registration is all the scripts depend on).
using GGECS.Systems;

public class AIFleePlayerSystem : ComponentSystem { }
public class AIFollowPlayerSystem : ComponentSystem { }
public class AIGroup : ComponentSystem { }
public class AIPauseSystem : ComponentSystem { }
public class AIPersistentGroup : ComponentSystem { }
public class AISetAimingSystem : ComponentSystem { }
public class AIShootSemiProjectileSystem : ComponentSystem { }
public class AIWanderSystem : ComponentSystem { }
public class ActivatedChunksDatabaseSystem : ComponentSystem { }
public class AggressionDebugDatabaseBufferSystem : ComponentSystem { }
public class AggressionTargetParameterSystem : ComponentSystem { }
public class ArcanaDataSystem : ComponentSystem { }
public class AudioDatabaseSystem : ComponentSystem { }
public class BrokenPortalDatabaseSystem : ComponentSystem { }
public class CalendarDatabaseSystem : ComponentSystem { }
public class ChaosDatabaseSystem : ComponentSystem { }
public class ChaosEvaporationSystem : ComponentSystem { }
public class ChaosWorldGroup : ComponentSystem { }
public class ChilledElementalEffectSystem : ComponentSystem { }
public class ChunkTimeSystem : ComponentSystem { }
public class CorpseDatabaseSystem : ComponentSystem { }
public class CreateEntityDescDatabaseSystem : ComponentSystem { }
public class CreateEntityDescModSystem : ComponentSystem { }
public class CreateEntitySystem : ComponentSystem { }
public class DamageEventSystem : ComponentSystem { }
public class DashSystem : ComponentSystem { }
public class DeathContextClearSystem : ComponentSystem { }
public class DeathContextSystem : ComponentSystem { }
public class DebugNameDatabaseSystem : ComponentSystem { }
public class DefaultTutorialSystemGroup : ComponentSystem { }
public class DefaultWorldCreateGroup : ComponentSystem { }
public class DisplayLightningSpreadSystem : ComponentSystem { }
public class DropArcanaBufferSystem : ComponentSystem { }
public class ElapsedTimeSystem : ComponentSystem { }
public class ElectricityGroup : ComponentSystem { }
public class EntitiesOccupyingSystem : ComponentSystem { }
public class EntityFireVisualsSystem : ComponentSystem { }
public class EntityParameterFlushSystem : ComponentSystem { }
public class EntityParameterUpdateSystem : ComponentSystem { }
public class EntityRescueSystem : ComponentSystem { }
public class EntitySpawnerSystem : ComponentSystem { }
public class EntitySpreadLiquidSystem : ComponentSystem { }
public class EntityTableDatabaseSystem : ComponentSystem { }
public class EntityVisualEffectSystemGroup : ComponentSystem { }
public class FactionsDataSystem : ComponentSystem { }
public class FearSystem : ComponentSystem { }
public class FlinchImpactSystem : ComponentSystem { }
public class FlinchSystem : ComponentSystem { }
public class ForceComboVisualSystem : ComponentSystem { }
public class GameObjectSystem : ComponentSystem { }
public class GenericCreationPoofSystem : ComponentSystem { }
public class GroundOccupiedTileColliderSystem : ComponentSystem { }
public class GroundSpreadLiquidSystem : ComponentSystem { }
public class GroundSystem : ComponentSystem { }
public class HitContextDatabaseSystem : ComponentSystem { }
public class ImpactsGroup : ComponentSystem { }
public class InputSystem : ComponentSystem { }
public class LaserEntityHitDatabaseBufferSystem : ComponentSystem { }
public class LiquidGroup : ComponentSystem { }
public class LootTableDatabaseSystem : ComponentSystem { }
public class MapSystemGroup : ComponentSystem { }
public class NetworkEntitySystem : ComponentSystem { }
public class OilEvaporationSystem : ComponentSystem { }
public class PersistentDataSystem : ComponentSystem { }
public class PersistentDialogueSystemGroup : ComponentSystem { }
public class PersistentEntitySystem : ComponentSystem { }
public class PersistentWorldGenDataSystem : ComponentSystem { }
public class PersistentWorldResetSystem : ComponentSystem { }
public class PlayerAimSystem : ComponentSystem { }
public class PlayerInputCmdSystem : ComponentSystem { }
public class PlayerSystem : ComponentSystem { }
public class PlayerSystemGroup : ComponentSystem { }
public class PlayersInfoSystem : ComponentSystem { }
public class PlayersLoadPostProcessSystem : ComponentSystem { }
public class PointLightVisualSystem : ComponentSystem { }
public class PoisonGroup : ComponentSystem { }
public class PresentationGroup : ComponentSystem { }
public class ProjectileDescSystem : ComponentSystem { }
public class ProjectileGroup : ComponentSystem { }
public class QuestDeterminismTestPersistentSystemGroup : ComponentSystem { }
public class QuestOnInteractionSystem : ComponentSystem { }
public class QuestWorldSystemGroup : ComponentSystem { }
public class RecipeDatabaseSystem : ComponentSystem { }
public class RecipeDescDatabaseSystem : ComponentSystem { }
public class RecipeListDatabaseSystem : ComponentSystem { }
public class ReloadSystem : ComponentSystem { }
public class RepairStructureCmdSystem : ComponentSystem { }
public class ResetAIPostProcessSystem : ComponentSystem { }
public class SetBuildRecipeCmdSystem : ComponentSystem { }
public class ShowHideGameObjectWithWorldSystem : ComponentSystem { }
public class SpeedMovementSystem : ComponentSystem { }
public class StatsDatabaseSystem : ComponentSystem { }
public class StatusEffectDescDatabaseSystem : ComponentSystem { }
public class StatusEffectsGroup : ComponentSystem { }
public class StunSystem : ComponentSystem { }
public class SustainedForceSystem : ComponentSystem { }
public class SwitchTargetToNegativeEffectSourceSystem : ComponentSystem { }
public class SyncPositionsFromUnityTransforms : ComponentSystem { }
public class TemperatureGroup : ComponentSystem { }
public class TestSettingsDataSystem : ComponentSystem { }
public class TileChangeSystem : ComponentSystem { }
public class TileChaosPresentationsSystem : ComponentSystem { }
public class TileCliffVisualsSystem : ComponentSystem { }
public class TileColdVisualSystem : ComponentSystem { }
public class TileFirePresentationsSystem : ComponentSystem { }
public class TileFireVisualsSystem : ComponentSystem { }
public class TileFrozenPresentationSystem : ComponentSystem { }
public class TileOilPresentationsSystem : ComponentSystem { }
public class TilePoisonLiquidPresentationsSystem : ComponentSystem { }
public class TilePresentationSystem : ComponentSystem { }
public class TileSkirtVisualsSystem : ComponentSystem { }
public class TileSlowSystem : ComponentSystem { }
public class TileSteamedVisualsSystem : ComponentSystem { }
public class TileWettablePresentationsSystem : ComponentSystem { }
public class TimedLifetimeSystem : ComponentSystem { }
public class TutorialDataSystem : ComponentSystem { }
public class TutorialFlagsBufferSystem : ComponentSystem { }
public class UniverseFlagDatabaseSystem : ComponentSystem { }
public class UpdateAggressionSystem : ComponentSystem { }
public class UpdatePhysicsFromTileSystem : ComponentSystem { }
public class VisualShowArmorIconSystem : ComponentSystem { }
public class VisualShowBuildTargetSystem : ComponentSystem { }
public class VisualShowHealthTargetedSystem : ComponentSystem { }
public class VisualShowProjectileTargetSystem : ComponentSystem { }
public class WaterEvaporationSystem : ComponentSystem { }
public class WorldArcanaDataSystem : ComponentSystem { }
public class WorldAudioSystemsGroup : ComponentSystem { }
public class WorldBehaviourSystem : ComponentSystem { }
public class WorldBrokenPortalDatabaseSystem : ComponentSystem { }
public class WorldCalendarDatabaseSystem : ComponentSystem { }
public class WorldCorpseDatabaseSystem : ComponentSystem { }
public class WorldCreateEntityDescDatabaseSystem : ComponentSystem { }
public class WorldCreateEntityDescModSystem : ComponentSystem { }
public class WorldDeathGroup : ComponentSystem { }
public class WorldDebugEntityNameDatabaseSystem : ComponentSystem { }
public class WorldElapsedTimeSystem : ComponentSystem { }
public class WorldFrameDataSystem : ComponentSystem { }
public class WorldGunGroup : ComponentSystem { }
public class WorldInteractionSystemGroup : ComponentSystem { }
public class WorldPortalGroup : ComponentSystem { }
public class WorldProjectileDescSystem : ComponentSystem { }
public class WorldRecipeGroup : ComponentSystem { }
public class WorldStatsDatabaseSystem : ComponentSystem { }
public class WorldTeleportSystemGroup : ComponentSystem { }
public class WorldTestSettingsDataSystem : ComponentSystem { }
public class WorldUniverseFlagDatabaseSystem : ComponentSystem { }

namespace WorldGun
{
    public class PhysicsGroup : ComponentSystem { }
    public class PhysicsDatabaseBufferSystem : ComponentSystem { }
}

namespace GGWorldGen
{
    public class DefaultWorldCreateGroup : ComponentSystem { }
}

namespace GGECS.Unity
{
    public class PlayerSystem : ComponentSystem { }
}

namespace GGNet.Netcode
{
    public class WorldPlayersInfoSystem : ComponentSystem { }
    public class PlayerTargetedBufferSystem : ComponentSystem { }
}

namespace GGPhys.Collision
{
    public class StaticPathfindingObstacleSystem : ComponentSystem { }
}

namespace GGUtil.Misc
{
    public class NumberTableSystem : ComponentSystem { }
}

namespace GGWizGun.StandardLevels
{
    public class QuestDeterminismTestSystemGroup : ComponentSystem { }
    public class DialogueSystemGroup : ComponentSystem { }
    public class TimelineDatabaseSystem : ComponentSystem { }
}

namespace GGWizGun.StandardScripts
{
    public class ChaosDetTestWorldGroup : ComponentSystem { }
    public class DetTestSimulationUpdateSystemsGroup : ComponentSystem { }
    public class DeterminismGunGroup : ComponentSystem { }
    public class DeterminismDeathGroup : ComponentSystem { }
    public class DetTestWorldStatusEffectGroup : ComponentSystem { }
    public class DetTestMapSystemGroup : ComponentSystem { }
}

namespace Inventory
{
    public class InventoryDataSystem : ComponentSystem { }
    public class ProjectileHandleCleanupSystem : ComponentSystem { }
    public class WorldInventoryDataSystem : ComponentSystem { }
    public class WorldItemCreatorSystem : ComponentSystem { }
    public class WorldItemNetworkDatabase : ComponentSystem { }
    public class AutoCreateAndDestroyInventorySystem : ComponentSystem { }
    public class CleanUpDropItemsSystem : ComponentSystem { }
    public class CreateDropItemSystem : ComponentSystem { }
    public class StaticDropItemSystem : ComponentSystem { }
}
