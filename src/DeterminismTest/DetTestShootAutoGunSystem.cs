/*
 * Runs the auto-gun update for every entity that has AutoGunComp, ProjectileGunComp, PositionComp,
 * AimComp and GunCooldownMultiplierComp, in a Burst-compiled job that hands all shooting logic to
 * ShootAutoGunUtil.HandleUpdateAutoGun. The job struct is assembled once in BuildCachedJob and
 * kept in _jobData. Each OnUpdate refreshes the job's buffers, helpers, event buffers and frame
 * number in place, then schedules it on the query. OnUpdate relies on the system, builder and
 * handler fields that BuildCachedJob fills through its out and ref arguments. When the util asks
 * for a melee attack, the job queues a DetTestMeleeTrigger on the trigger buffer of
 * DetTestMeleeTriggerSystem.
 */
using GGECS;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using static Projectile;
using Systems = GGECS.Systems;
using Triggers = GGECS.Triggers;

namespace DeterminismTest
{
	public class DetTestShootAutoGunSystem : JobComponentSystemWithData<GunGameData>
	{
		private DefaultEntityQuery _query;

		/// <summary>
		/// Per-entity worker that holds copies of everything the util needs; BuildCachedJob sets
		/// each field and OnUpdate refreshes most of them.
		/// </summary>
		[BurstCompile]
		private struct ShootAutoGunJob : IJobForEach1<AutoGunComp, ProjectileGunComp, PositionComp, AimComp>
		{
			public Systems.EntityCommandBuffer entityBuffer;
			public ProjectileBuffer projectileBuffer;
			public Inventory.InventoryHelper inventoryHelper;
			public FactionsHelper factionsHelper;
			public TutorialFlagsHelper tutorialFlagsHelper;
			public GamePhysicsHelper physics;
			public Triggers.TriggerCommandBuffer<DetTestMeleeTrigger> meleeTriggerBuffer;
			[ReadOnly] public ProjectileDescDatabase projectileDescDatabase;
			[ReadOnly] public TestSettingsData testSettingsData;
			public UnsafeComponentCollection componentCollection;
			
			/// <summary>
			/// The util writes shot, cooldown, failure, reload and potion-cancel events into these
			/// buffers; OnUpdate takes a new one from each handler every update.
			/// </summary>
			public EventCommandBuffer<EvShotFired> evShotFiredBuffer;
			public EventCommandBuffer<EvInShotCooldown> evInShotCooldownBuffer;
			public EventCommandBuffer<EvShootingFailed> evShotFailedBuffer;
			public EventCommandBuffer<EvReloadCancel> evReloadCancelBuffer;
			public EventCommandBuffer<EvReloadStart> evReloadStartBuffer;
			public EventCommandBuffer<EvPotionCancel> evPotionCancelBuffer;
			
			/// <summary>
			/// Copied from TimeUtil.gameFrame on every update, so the util sees the frame being
			/// scheduled.
			/// </summary>
			public long gameFrame;
			/// <summary>
			/// Read from data only in BuildCachedJob; OnUpdate does not refresh it, so it keeps its
			/// build-time value.
			/// </summary>
			public float visualSpawnDistanceOut;

			/// <summary>
			/// autoGunComp is passed by ref so the util's changes are kept in the component; the
			/// other three arrive as copies.
			/// </summary>
			public void Execute(ECSEntity entity, int index, ref AutoGunComp autoGunComp, ProjectileGunComp projectileGunComp, PositionComp positionComp, AimComp aimComp)
			{
				// Reset to false for each entity; the util sets it through ref to ask for a melee
				// attack.
				bool triggerMelee = false;
				ShootAutoGunUtil.HandleUpdateAutoGun(entity, false, entityBuffer, projectileBuffer, inventoryHelper, physics, factionsHelper, tutorialFlagsHelper, projectileDescDatabase, testSettingsData, 
					componentCollection, evShotFiredBuffer, evInShotCooldownBuffer, evShotFailedBuffer, evReloadCancelBuffer, evReloadStartBuffer, 
					evPotionCancelBuffer,
					ref autoGunComp, projectileGunComp, positionComp, aimComp, visualSpawnDistanceOut, gameFrame, index, ref triggerMelee);
				
				if (triggerMelee)
				{
					// The melee attack is not run here but deferred as a trigger, tagged with the
					// same index the scheduler passed to Execute.
					meleeTriggerBuffer.EnqueueTrigger(entity, new DetTestMeleeTrigger(), index);
				}
			}
		}

		protected override void OnCreate()
		{
			// GunCooldownMultiplierComp is required by the query but not passed to Execute, so
			// entities without it are skipped.
			_query = CreateDefaultEntityQuery(
				CompType.ReadWrite<ProjectileGunComp>(),
				CompType.ReadWrite<AutoGunComp>(),
				CompType.ReadOnly<PositionComp>(),
				CompType.ReadOnly<AimComp>(),
				CompType.ReadOnly<GunCooldownMultiplierComp>()
			);

			// Declares access for every component type the util may read or write through
			// componentCollection, including types outside the query such as SpeedComp,
			// ReloadComp, PotionUserComp and RescuableComponent.
			UsesComponentCollection(
				CompType.ReadWrite<ProjectileGunComp>(),
				CompType.ReadWrite<AutoGunComp>(),
				CompType.ReadWrite<SpeedComp>(),
				CompType.ReadWrite<ReloadComp>(),
				CompType.ReadWrite<PotionUserComp>(),
				CompType.ReadOnly<PositionComp>(),
				CompType.ReadOnly<AimComp>(),
				CompType.ReadOnly<GunCooldownMultiplierComp>(),
				CompType.ReadOnly<OwnerComp>(),
				CompType.ReadOnly<RescuableComponent>()
			);
			
			// Registers the buffers, trigger, external data and helpers that BuildCachedJob later
			// fetches; the true argument matches the one passed when fetching the external data.
			UsesBuffer<Systems.EntityCommandBuffer>();
			UsesBuffer<ProjectileBuffer>();
			UsesTrigger<DetTestMeleeTrigger>();
			UsesExternalData<ProjectileDescDatabase>(true);
			UsesExternalData<TestSettingsData>(true);
			UsesHelper<GamePhysicsHelper>();
			UsesHelper<FactionsHelper>();
			UsesHelper<Inventory.InventoryHelper>();
			UsesHelper<TutorialFlagsHelper>();
		}

		protected override void BuildCachedJob()
		{
			// The out and ref arguments store the owning systems, builders and event handlers in
			// fields, so OnUpdate can refresh the cached job's copies each frame.
			var job = new ShootAutoGunJob()
			{
				entityBuffer = this.GetCacheableBuffer<Systems.EntityCommandBuffer, Systems.EntityCommandSystem>(out _entityCommandSystem),
				projectileBuffer = this.GetCacheableBuffer<ProjectileBuffer, ProjectileBufferSystem>(out _projectileBufferSystem),
				meleeTriggerBuffer = this.GetCacheableTriggerBuffer<DetTestMeleeTrigger, DetTestMeleeTriggerSystem>(out _meleeTriggerSystem),
				tutorialFlagsHelper = GetCacheableHelperAndBuilder<TutorialFlagsHelper, TutorialFlagsHelperBuilder>(ref _tutorialFlagsHelperBuilder),
				factionsHelper = GetCacheableHelperAndBuilder<FactionsHelper, FactionsHelperBuilder>(ref _factionsHelperBuilder),
				inventoryHelper = GetCacheableHelperAndBuilder<Inventory.InventoryHelper, Inventory.InventoryHelperBuilder>(ref _inventoryHelperBuilder),
				physics = GetCacheableHelperAndBuilder<GamePhysicsHelper, GamePhysicsHelperBuilder>(ref _physHelperBuilder),
				projectileDescDatabase = this.GetCacheableExternalData<ProjectileDescDatabase>(true),
				testSettingsData = this.GetCacheableExternalData<TestSettingsData>(true),
				componentCollection = GetComponentCollection(),
				visualSpawnDistanceOut = data.visualSpawnDistanceOut,
				evShotFiredBuffer = this.GetCacheableEventBuffer<EvShotFired>(out _evShotFiredHandler),
				evInShotCooldownBuffer = this.GetCacheableEventBuffer<EvInShotCooldown>(out _evInShotCooldownHandler),
				evShotFailedBuffer = this.GetCacheableEventBuffer<EvShootingFailed>(out _evShotFailedHandler),
				evReloadCancelBuffer = this.GetCacheableEventBuffer<EvReloadCancel>(out _evReloadCancelHandler),
				evReloadStartBuffer = this.GetCacheableEventBuffer<EvReloadStart>(out _evReloadStartHandler),
				evPotionCancelBuffer = this.GetCacheableEventBuffer<EvPotionCancel>(out _evPotionCancelHandler)
			};
			// Binds the job to _query once; OnUpdate edits and schedules this stored copy.
			_jobData = ForEachScheduler.GetSingleJobData1<ShootAutoGunJob, AutoGunComp, ProjectileGunComp, PositionComp, AimComp>(job, _query);
		}

		/// <summary>
		/// Kept from BuildCachedJob so OnUpdate can re-fetch buffers, triggers and helpers from
		/// their sources.
		/// </summary>
		private Systems.EntityCommandSystem _entityCommandSystem;
		private ProjectileBufferSystem _projectileBufferSystem;
		private DetTestMeleeTriggerSystem _meleeTriggerSystem;
		private TutorialFlagsHelperBuilder _tutorialFlagsHelperBuilder;
		private FactionsHelperBuilder _factionsHelperBuilder;
		private Inventory.InventoryHelperBuilder _inventoryHelperBuilder;
		/// <summary>
		/// Each handler supplies a fresh event buffer for the cached job on every update.
		/// </summary>
		private EventHandler<EvShotFired> _evShotFiredHandler;
		private EventHandler<EvInShotCooldown> _evInShotCooldownHandler;
		private EventHandler<EvShootingFailed> _evShotFailedHandler;
		private EventHandler<EvReloadCancel> _evReloadCancelHandler;
		private EventHandler<EvReloadStart> _evReloadStartHandler;
		private EventHandler<EvPotionCancel> _evPotionCancelHandler;
		
		/// <summary>
		/// Cached job plus scheduling data; OnUpdate edits its job field in place.
		/// </summary>
		private ForEachScheduler.JobStruct1<ShootAutoGunJob, AutoGunComp, ProjectileGunComp, PositionComp, AimComp>.Data _jobData;

		private GamePhysicsHelperBuilder _physHelperBuilder;

		protected override Unity.Jobs.JobHandle OnUpdate(Unity.Jobs.JobHandle handle)
		{
			// Refreshed before scheduling so the job never runs with buffers or helpers fetched in
			// an earlier frame.
			this.UpdateBuffer<Systems.EntityCommandBuffer, Systems.EntityCommandSystem>(_entityCommandSystem, ref _jobData.job.entityBuffer);
			this.UpdateBuffer<ProjectileBuffer, ProjectileBufferSystem>(_projectileBufferSystem, ref _jobData.job.projectileBuffer);
			this.UpdateBuffer<Triggers.TriggerCommandBuffer<DetTestMeleeTrigger>, DetTestMeleeTriggerSystem>(_meleeTriggerSystem, ref _jobData.job.meleeTriggerBuffer);
			base.UpdateHelper<TutorialFlagsHelper, TutorialFlagsHelperBuilder>(ref this._tutorialFlagsHelperBuilder, ref _jobData.job.tutorialFlagsHelper);
			base.UpdateHelper<FactionsHelper, FactionsHelperBuilder>(ref this._factionsHelperBuilder, ref _jobData.job.factionsHelper);
			base.UpdateHelper<Inventory.InventoryHelper, Inventory.InventoryHelperBuilder>(ref this._inventoryHelperBuilder, ref _jobData.job.inventoryHelper);
			base.UpdateHelper<GamePhysicsHelper, GamePhysicsHelperBuilder>(ref this._physHelperBuilder, ref _jobData.job.physics);

			_evShotFiredHandler.UpdateEventBuffer(ref _jobData.job.evShotFiredBuffer);
			_evInShotCooldownHandler.UpdateEventBuffer(ref _jobData.job.evInShotCooldownBuffer);
			_evShotFailedHandler.UpdateEventBuffer(ref _jobData.job.evShotFailedBuffer);
			_evReloadCancelHandler.UpdateEventBuffer(ref _jobData.job.evReloadCancelBuffer);
			_evReloadStartHandler.UpdateEventBuffer(ref _jobData.job.evReloadStartBuffer);
			_evPotionCancelHandler.UpdateEventBuffer(ref _jobData.job.evPotionCancelBuffer);
			
			_jobData.job.gameFrame = TimeUtil.gameFrame;

			// Scheduled after the incoming handle; the returned handle lets later work wait on
			// this job.
			return ForEachScheduler.ScheduleSingleFast1<ShootAutoGunJob, AutoGunComp, ProjectileGunComp, PositionComp, AimComp>(ref _jobData, _query, handle);
		}
	}
}
