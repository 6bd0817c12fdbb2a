// Stand-in for the game's gameplay code that the simulation scripts call: the health system, the
// projectile and impact buffers, the gun and melee utilities, per-world helpers and data, and the
// game's global state and asset loading.
using System.Collections;
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;
using GGECS;
using GGECS.Systems;
using Inventory;
using static Projectile;

// Applies the frame's HealTrigger, then DamageTrigger, each in sort-index order, to HealthComp:
// healing raises currentHealth to no more than HealthSharedComp.baseMaxHealth (no cap without
// one); damage lowers it to no less than 0.
public class HealthSystem : ComponentSystem
{
    protected override void OnUpdate()
    {
        var em = entityManager;
        foreach (var (e, t, _) in GetTriggerBuffer<HealTrigger>().queue.Take().items)
            if (em.TryGetComponent(e, out HealthComp h))
            {
                float max = em.TryGetComponent(e, out HealthSharedComp s) ? s.baseMaxHealth : float.MaxValue;
                em.SetComponent(e, new HealthComp { currentHealth = math.min(max, h.currentHealth + t.healAmount) });
            }
        foreach (var (e, t, _) in GetTriggerBuffer<DamageTrigger>().queue.Take().items)
            if (em.TryGetComponent(e, out HealthComp h))
                em.SetComponent(e, new HealthComp { currentHealth = math.max(0f, h.currentHealth - t.damageAmount) });
    }
}

// The shots fired in a world, in order; the game's projectile systems would turn them into projectiles.
public struct ProjectileBuffer : IWorldShared
{
    public List<(ECSEntity shooter, float2 position, float2 velocity)> shots;

    public void Init(ECSWorld world) { shots = new List<(ECSEntity, float2, float2)>(); }
}

// The impacts landed in a world, in order; the game's impact systems would apply them.
public struct ImpactBuffer : IWorldShared
{
    public List<(ECSEntity source, float2 position)> impacts;

    public void Init(ECSWorld world) { impacts = new List<(ECSEntity, float2)>(); }
}

public class ProjectileBufferSystem : ComponentSystem { }

public struct ProjectileDescDatabase { }
public struct TestSettingsData { }
public struct FactionsHelper { }
public struct TutorialFlagsHelper { }
public struct CreateEntityHelper { }
public class FactionsHelperBuilder { }
public class TutorialFlagsHelperBuilder { }

public class GunGameData : GameData
{
    public float visualSpawnDistanceOut;
}

public struct ShootGunData
{
    public bool doShoot;
    public bool primaryFire;
    public bool isBufferedInput;
}

// One shot: with a ReloadComp and no InfiniteAmmoComp it spends a round, and an empty magazine
// instead fails the shot and reloads magazineSize rounds (returns false). A shot queues
// numOfBulletsFired projectiles spread evenly over spreadAmountRadians around the aim, starting
// spawnDistanceOut along it at multipliers.speed, and pushes the shooter back along the aim by
// shooterBackForce times GunRecoilMultiplierComp (1 without one).
internal static class GunShot
{
    internal static bool Fire(ECSEntity e, ProjectileGunComp gun, UnsafeComponentCollection c, ProjectileBuffer projectiles, GamePhysicsHelper physics,
        EventCommandBuffer<EvShotFired> fired, EventCommandBuffer<EvShootingFailed> failed, EventCommandBuffer<EvReloadStart> reloadStart, float spawnDistanceOut, int index)
    {
        if (c.Has<ReloadComp>(e) && !c.Has<InfiniteAmmoComp>(e))
        {
            var reload = c.Get<ReloadComp>(e);
            bool empty = reload.ammo <= 0;
            reload.ammo = empty ? reload.magazineSize : reload.ammo - 1;
            c.Set(e, reload);
            if (empty)
            {
                failed.Enqueue(default);
                reloadStart.Enqueue(default);
                return false;
            }
        }
        float2 position = c.Get<PositionComp>(e).position;
        float2 aim = c.Get<AimComp>(e).aim;
        float angle = math.atan2(aim.y, aim.x);
        int count = System.Math.Max(1, gun.numOfBulletsFired);
        for (int i = 0; i < count; i++)
        {
            float a = angle + gun.spreadAmountRadians * ((i + 0.5f) / count - 0.5f);
            var dir = new float2(math.cos(a), math.sin(a));
            projectiles.shots.Add((e, position + dir * spawnDistanceOut, dir * gun.multipliers.speed));
        }
        float recoil = c.Has<GunRecoilMultiplierComp>(e) ? c.Get<GunRecoilMultiplierComp>(e).multiplier : 1f;
        physics.AddImpulse(e, new float2(math.cos(angle), math.sin(angle)) * (-gun.shooterBackForce * recoil), index);
        fired.Enqueue(default);
        return true;
    }
}

// Auto gun rule: nothing while predicting. While AutoGunComp's cooldown runs it counts down one
// frame per update and raises EvInShotCooldown; once it has run out the gun fires (GunShot) and
// the cooldown restarts at baseTimeBetweenShots times GunCooldownMultiplierComp (1 without one),
// in frames. An empty gun sets triggerMelee.
public static class ShootAutoGunUtil
{
    public static void HandleUpdateAutoGun(ECSEntity entity, bool isPredicting, EntityCommandBuffer entityBuffer, ProjectileBuffer projectileBuffer,
        InventoryHelper inventoryHelper, GamePhysicsHelper physics, FactionsHelper factionsHelper, TutorialFlagsHelper tutorialFlagsHelper,
        ProjectileDescDatabase projectileDescDatabase, TestSettingsData testSettingsData, UnsafeComponentCollection componentCollection,
        EventCommandBuffer<EvShotFired> evShotFired, EventCommandBuffer<EvInShotCooldown> evInShotCooldown, EventCommandBuffer<EvShootingFailed> evShotFailed,
        EventCommandBuffer<EvReloadCancel> evReloadCancel, EventCommandBuffer<EvReloadStart> evReloadStart, EventCommandBuffer<EvPotionCancel> evPotionCancel,
        ref AutoGunComp autoGunComp, ProjectileGunComp gun, PositionComp positionComp, AimComp aimComp, float visualSpawnDistanceOut, long gameFrame, int index,
        ref bool triggerMelee)
    {
        if (isPredicting)
            return;
        if (autoGunComp.cooldownFramesRemaining > 0)
        {
            autoGunComp.cooldownFramesRemaining--;
            evInShotCooldown.Enqueue(default);
            return;
        }
        if (!GunShot.Fire(entity, gun, componentCollection, projectileBuffer, physics, evShotFired, evShotFailed, evReloadStart, visualSpawnDistanceOut, index))
        {
            triggerMelee = true;
            return;
        }
        var c = componentCollection;
        float multiplier = c.Has<GunCooldownMultiplierComp>(entity) ? c.Get<GunCooldownMultiplierComp>(entity).multiplier : 1f;
        autoGunComp.cooldownFramesRemaining = (int)(gun.baseTimeBetweenShots * multiplier / TimeUtil.deltaTime);
    }
}

// Semi gun rule: nothing while predicting or without doShoot; otherwise each trigger fires one
// shot (GunShot), with no cooldown between triggers, and returns whether it fired. An empty gun
// sets triggerMelee.
public static class ShootSemiGunUtil
{
    public static bool HandleShootSemiGun(ECSEntity entity, bool isPredicting, ShootGunData data, ProjectileBuffer projectileBuffer,
        InventoryHelper inventoryHelper, GamePhysicsHelper physics, FactionsHelper factions, TutorialFlagsHelper tutorialFlags,
        ProjectileDescDatabase projectileDatabase, TestSettingsData testSettingsData, UnsafeComponentCollection componentCollection,
        EventCommandBuffer<EvShotFired> evShotFired, EventCommandBuffer<EvShootingFailed> evShotFailed, EventCommandBuffer<EvInShotCooldown> evInShotCooldown,
        EventCommandBuffer<EvReloadCancel> evReloadCancel, EventCommandBuffer<EvReloadStart> evReloadStart, EventCommandBuffer<EvPotionCancel> evPotionCancel,
        float spawnDistanceOut, long gameFrame, int index, out bool triggerMelee)
    {
        triggerMelee = false;
        if (isPredicting || !data.doShoot)
            return false;
        var gun = componentCollection.Get<ProjectileGunComp>(entity);
        bool fired = GunShot.Fire(entity, gun, componentCollection, projectileBuffer, physics, evShotFired, evShotFailed, evReloadStart, spawnDistanceOut, index);
        triggerMelee = !fired;
        return fired;
    }
}

// Melee rule: nothing while predicting, for a ghost (IsGhostComp), or before the cooldown timer
// has finished. Otherwise one impact lands at the attacker's position plus its aim times
// MeleeComp.range, EvDidMelee is raised and the timer restarts at cooldownFrames.
public static class MeleeUtil
{
    public static void HandleMelee(ECSEntity entity, bool isPredicting, ImpactBuffer impactBuffer, TutorialFlagsHelper tutorialFlagsHelper,
        TestSettingsData testSettingsData, UnsafeComponentCollection componentCollection, EventCommandBuffer<EvDidMelee> evDidMeleeBuffer,
        ref MeleeComp meleeComp, long gameFrame, int index)
    {
        var c = componentCollection;
        if (isPredicting || c.Has<IsGhostComp>(entity) || !meleeComp.meleeCooldownFramesRemaining.isTimerFinished)
            return;
        impactBuffer.impacts.Add((entity, c.Get<PositionComp>(entity).position + c.Get<AimComp>(entity).aim * meleeComp.range));
        evDidMeleeBuffer.Enqueue(default);
        meleeComp.meleeCooldownFramesRemaining.framesRemaining = meleeComp.cooldownFrames;
    }
}

// This build runs no netcode, so nothing is ever a predicted re-simulation.
public static class NetUtil
{
    public static bool isPredicting => false;
}

public enum QuitPhase { None, SavingWorlds, DisposingUniverse, UnloadingScenes }

// The game's global simulation state; the game's quitting code sets isQuitting and quitPhase.
public static class SimUtil
{
    public static bool worldRunning;
    public static bool isQuitting;
    public static QuitPhase quitPhase;

    public static GGPhys.PhysicsWorld physics => GameUniverse.mainWorld.physicsWorld;
}

// The host creates every asset up front, so preparing and loading have nothing left to wait for.
public static class AssetsManager
{
    public static IEnumerator PrepareForGameAsync() { yield break; }
    public static IEnumerator FinalizePostDeserializationAsync() { yield break; }
    public static void CleanupGameState() { }
}

public static class WorldUtil
{
    public static IEnumerator LoadAssetsAsync() { yield break; }
}

// Burst compiles nothing here, so there is nothing to set up.
public static class BurstSettings
{
    public static void Initialize(MonoBehaviour owner, bool compileSynchronously) { }
}
