/*
 * Handles DetTestShootGunTrigger requests for semi-automatic firing. For each queued trigger, a
 * Burst-compiled job runs ShootSemiGunUtil.HandleShootSemiGun for that trigger's entity. Unlike
 * the cached auto-gun system, each OnHandleTriggers call builds a new job struct from GetHelper,
 * GetBuffer and EventUtil, using the current game frame. When the util reports a melee request
 * through its out value, the job queues a DetTestMeleeTrigger for that entity.
 */
using GGECS;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using static Projectile;
using Triggers = GGECS.Triggers;

public struct DetTestShootGunTrigger : Triggers.IECSTrigger
{
	/// <summary>
	/// Forwarded unchanged into ShootGunData.primaryFire.
	/// </summary>
	public bool primaryFire;
	/// <summary>
	/// Not read by HandleTriggersJob, which always passes isBufferedInput as false.
	/// </summary>
	public bool isBufferedInput;
}

namespace DeterminismTest
{
	public class DetTestShootSemiGunTriggerSystem : JobTriggerSystemWithData<DetTestShootGunTrigger, GunGameData>
	{
		/// <summary>
		/// Runs once for each queued trigger whose entity has ProjectileGunComp and AimComp, as
		/// scheduled by TriggerJobScheduler.Schedule1.
		/// </summary>
		[BurstCompile]
		private struct HandleTriggersJob : Triggers.ITriggerJob1<DetTestShootGunTrigger, ProjectileGunComp, AimComp>
		{
			public ProjectileBuffer projectileBuffer;
			public Inventory.InventoryHelper inventoryHelper;
			public GamePhysicsHelper physics;
			public FactionsHelper factions;
			public TutorialFlagsHelper tutorialFlags;
			public Triggers.TriggerCommandBuffer<DetTestMeleeTrigger> meleeTriggerBuffer;
			[ReadOnly] public ProjectileDescDatabase projectileDatabase;
			[ReadOnly] public TestSettingsData testSettingsData;
			public UnsafeComponentCollection componentCollection;
			
			public EventCommandBuffer<EvShotFired> evShotFiredBuffer;
			public EventCommandBuffer<EvShootingFailed> evShotFailedBuffer;
			public EventCommandBuffer<EvInShotCooldown> evInShotCooldownBuffer;
			public EventCommandBuffer<EvReloadCancel> evReloadCancelBuffer;
			public EventCommandBuffer<EvReloadStart> evReloadStartBuffer;
			public EventCommandBuffer<EvPotionCancel> evPotionCancelBuffer;
			
			public float spawnDistanceOut;
			
			public long gameFrame;

			public void Execute(ECSEntity entity, int index, DetTestShootGunTrigger trigger, ref ProjectileGunComp gun, AimComp aim)
			{
				// doShoot is fixed to true and isBufferedInput to false; only primaryFire comes
				// from the trigger.
				ShootGunData data = new ShootGunData()
				{
					doShoot = true,
					primaryFire = trigger.primaryFire,
					isBufferedInput = false
				};
				
				// The util's return value is discarded; the job uses only its writes to buffers,
				// events and components and the out melee flag.
				_ = ShootSemiGunUtil.HandleShootSemiGun(entity, false, data, 
					projectileBuffer, inventoryHelper, physics, factions, tutorialFlags, 
					projectileDatabase, testSettingsData, 
					componentCollection,
					evShotFiredBuffer, evShotFailedBuffer, evInShotCooldownBuffer, evReloadCancelBuffer, evReloadStartBuffer,
					evPotionCancelBuffer,
					spawnDistanceOut, gameFrame, index, out var triggerMelee);

				// The melee attack is deferred as a trigger, tagged with the trigger's index.
				if (triggerMelee)
				{
					meleeTriggerBuffer.EnqueueTrigger(entity, new DetTestMeleeTrigger(), index);
				}
			}
		}

		protected override void OnCreateTriggerSystem()
		{
			// Declares access for the component types the util reaches through
			// componentCollection, including InputBufferComp, GunRecoilMultiplierComp and
			// InfiniteAmmoComp, which the auto-gun system does not list.
			UsesComponentCollection(
				CompType.ReadWrite<SpeedComp>(),
				CompType.ReadWrite<InputBufferComp>(),
				CompType.ReadWrite<ProjectileGunComp>(),
				CompType.ReadWrite<ReloadComp>(),
				CompType.ReadWrite<PotionUserComp>(),
				CompType.ReadOnly<OwnerComp>(),
				CompType.ReadOnly<PositionComp>(),
				CompType.ReadOnly<AimComp>(),
				CompType.ReadOnly<GunCooldownMultiplierComp>(),
				CompType.ReadOnly<GunRecoilMultiplierComp>(), 
				CompType.ReadOnly<InfiniteAmmoComp>()
			);
			
			// These registrations back the GetBuffer, GetTriggerBuffer, GetExternalData and
			// GetHelper calls in OnHandleTriggers.
			UsesBuffer<ProjectileBuffer>();
			UsesTrigger<DetTestMeleeTrigger>();
			UsesExternalData<ProjectileDescDatabase>(true);
			UsesExternalData<TestSettingsData>(true);
			UsesHelper<GamePhysicsHelper>();
			UsesHelper<FactionsHelper>();
			UsesHelper<Inventory.InventoryHelper>();
			UsesHelper<TutorialFlagsHelper>();
		}

		protected override JobHandle OnHandleTriggers(Triggers.TriggerList<DetTestShootGunTrigger> triggerList, JobHandle handle)
		{
			// Built on each call, so buffers, helpers and gameFrame are current without the
			// refresh step the cached auto-gun system needs.
			var job = new HandleTriggersJob()
			{
				physics = GetHelper<GamePhysicsHelper>(),
				factions = GetHelper<FactionsHelper>(),
				tutorialFlags = GetHelper<TutorialFlagsHelper>(),
				inventoryHelper = GetHelper<Inventory.InventoryHelper>(),
				projectileBuffer = GetBuffer<ProjectileBuffer>(),
				projectileDatabase = GetExternalData<ProjectileDescDatabase>(true),
				testSettingsData = GetExternalData<TestSettingsData>(true),
				meleeTriggerBuffer = GetTriggerBuffer<DetTestMeleeTrigger>(),
				componentCollection = GetComponentCollection(),
				
				evShotFiredBuffer = EventUtil.GetEventBuffer<EvShotFired>(this),
				evShotFailedBuffer = EventUtil.GetEventBuffer<EvShootingFailed>(this),
				evInShotCooldownBuffer = EventUtil.GetEventBuffer<EvInShotCooldown>(this),
				evReloadCancelBuffer = EventUtil.GetEventBuffer<EvReloadCancel>(this),
				evReloadStartBuffer = EventUtil.GetEventBuffer<EvReloadStart>(this),
				evPotionCancelBuffer = EventUtil.GetEventBuffer<EvPotionCancel>(this),
				
				spawnDistanceOut = data.visualSpawnDistanceOut,
				gameFrame = TimeUtil.gameFrame,
			};
			// Scheduled after the incoming handle and returns the new handle for dependent work.
			return Triggers.TriggerJobScheduler.Schedule1<HandleTriggersJob, DetTestShootGunTrigger, ProjectileGunComp, AimComp>(ref job, triggerList, handle);
		}

	}
}
