// Stand-in for the game's simulation components, triggers and events: plain structs that the ECS
// core stores and checksums by their bytes.
using Unity.Mathematics;
using GGECS.Triggers;

public interface IAmountComp
{
    float compAmount { get; set; }
}

public interface IApplied { }

public struct TemperatureElement : IApplied { }
public struct WaterLiquid : IApplied { }
public struct OilLiquid : IApplied { }
public struct PoisonLiquid : IApplied { }
public struct ChaosLiquid : IApplied { }

public struct ElementalComp<T> : IAmountComp where T : struct
{
    private float _amount;
    public float compAmount { get => _amount; set => _amount = value; }
}

public struct LiquidComp<T> : IAmountComp where T : struct
{
    private float _amount;
    public float compAmount { get => _amount; set => _amount = value; }
}

public struct PositionComp { public float2 position; }
public struct HeadingComp { public float2 heading; }
public struct AimComp { public float2 aim; }

public struct TilePosition
{
    public int x;
    public int y;
    public UnityEngine.Vector3Int AsVector3Int() => new UnityEngine.Vector3Int(x, y, 0);
}

public struct TilePositionComp { public TilePosition position; }
public struct HealthComp { public float currentHealth; }
public struct HealthSharedComp { public float baseMaxHealth; }
public struct IsOnFireComp { }
public struct IsGhostComp { }
public struct SpeedComp { }
public struct PotionUserComp { }
public struct OwnerComp { }
public struct RescuableComponent { }
public struct InputBufferComp { }
public struct InfiniteAmmoComp { }
public struct GunCooldownMultiplierComp { public float multiplier; }
public struct GunRecoilMultiplierComp { public float multiplier; }

// A gun's magazine: a shot spends one round; an empty gun reloads magazineSize rounds.
public struct ReloadComp
{
    public int ammo;
    public int magazineSize;
}

public enum GunShootType { Manual, Auto }

public struct ProjectileMultipliers
{
    public float effectiveness;
    public float speed;
    public static ProjectileMultipliers defaultMultipliers => new ProjectileMultipliers { effectiveness = 1f, speed = 1f };
}

public struct ProjectileGunComp
{
    public GunShootType shootType;
    public ProjectileMultipliers multipliers;
    public float shooterBackForce;
    public float slowDownMultiplier;
    public float slowDownDuration;
    public float baseTimeBetweenShots;
    public int numOfBulletsFired;
    public float spreadAmountRadians;
}

public struct AutoGunComp { public int cooldownFramesRemaining; }

public struct FrameTimer
{
    public int framesRemaining;
    public bool isTimerFinished => framesRemaining <= 0;
    public void DecrementTimer(int frames) => framesRemaining = System.Math.Max(0, framesRemaining - frames);
}

public struct MeleeComp
{
    public FrameTimer meleeCooldownFramesRemaining;
    public int cooldownFrames;
    public float range;
}

public struct ProjectileComp
{
    public ProjectileMultipliers inheritedMultipliers;
    public float baseSpeed;
    public float baseEffectiveness;
    public half baseLifeFramesTotal;
}

public enum ImpactType : byte { TEMPERATURE, WATER, POISON, OIL }

public struct Small01Range
{
    public byte value;
    public Small01Range(float value) { this.value = (byte)(math.clamp(value, 0f, 1f) * 255f + 0.5f); }
}

public struct ImpactApplier
{
    public float potency;
    public ImpactType type;
}

public struct ImpactElectricArc
{
    public byte jumps;
    public byte igniteOilFireLevel;
    public Small01Range igniteOilFireAmountWithinLevel;
    public half maxJumpDistance;
    public half initialDamage;
    public half jumpDamage;
    public half waterSpreadDistance;
}

public struct ImpactPoisonStack
{
    public short stacksToApply;
    public short maxStacks;
}

// What an impact does: each Add sets that part of the impact.
public struct ImpactDesc
{
    public ImpactApplier applier;
    public ImpactElectricArc electricArc;
    public ImpactPoisonStack poisonStack;
    public bool hasApplier, hasElectricArc, hasPoisonStack;

    public void Add(ImpactApplier value) { applier = value; hasApplier = true; }
    public void Add(ImpactElectricArc value) { electricArc = value; hasElectricArc = true; }
    public void Add(ImpactPoisonStack value) { poisonStack = value; hasPoisonStack = true; }
}

public struct ImpactorComp { public ImpactDesc desc; }

public struct DamageTrigger : IECSTrigger { public float damageAmount; }
public struct HealTrigger : IECSTrigger { public float healAmount; }

public struct EvDidMelee { }

// The game's projectile definitions; the gun events live here (src imports it with `using static`).
public static class Projectile
{
    public struct EvShotFired { }
    public struct EvInShotCooldown { }
    public struct EvShootingFailed { }
    public struct EvReloadCancel { }
    public struct EvReloadStart { }
    public struct EvPotionCancel { }
}

namespace GGNet.Server
{
    public struct NetworkEntityComp { }
}
