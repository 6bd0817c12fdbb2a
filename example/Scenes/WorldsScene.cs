// Scene `worlds NAME`: the named test world run by the game's handler; prints its systems in order, then each checksummed component's checksum as three entities change.
using System;
using System.Linq;
using GGECS;
using GGNet.Server;
using GGUtil;
using UnityEngine;

public static class WorldsScene
{
    public const string Name = "worlds";
    /// <summary>
    /// These are the accepted names: args[0] must equal one type's Name exactly.
    /// </summary>
    static readonly Type[] Worlds = { typeof(CJTestWorld), typeof(DorvodorTestWorld), typeof(EdTestWorld), typeof(MelranorTestWorld) };

    // A gameplay scene: the world and the game's handler (plus what build adds); returns once the universe is ready.
    public static GameHandler Load(Type world, Action build = null)
    {
        EngineHost.Reset();
        GameHandler handler = null;
        EngineHost.RegisterScene("game", 0, () =>
        {
            // AddComponent(Type) adds the chosen world component, and the GameObject takes that
            // type's short name.
            new GameObject(world.Name).AddComponent(world);
            handler = new GameObject("GameHandler").AddComponent<GameHandler>();
            // build runs in the same scene callback, after the world and the handler exist.
            build?.Invoke();
        });
        EngineHost.LoadScene("game");
        EngineHost.RunFrames(2);
        return handler;
    }

    public static void Run(string[] args)
    {
        // This gives null when args is empty or no name matches, and that prints the usage line.
        var type = Worlds.FirstOrDefault(t => args.Length > 0 && t.Name == args[0]);
        if (type == null)
        {
            Console.WriteLine("usage: worlds " + string.Join("|", Worlds.Select(t => t.Name)));
            return;
        }
        // The GameData instance only has to exist in the scene, so no reference to it is kept.
        var universe = Load(type, () => ScriptableObject.CreateInstance<TestSetTileColorGameData>()).GetGameUniverse();
        Console.WriteLine(type.Name + " systems:");
        foreach (var system in GameUniverse.mainWorld.registeredSystems)
            Console.WriteLine("  " + system.GetType().GetFriendlyTypeName());
        var world = GameUniverse.mainWorld.world;
        var em = world.entityManager;
        // Entity i gets position (3i, i), health 100-10i, temperature 20i, water 5i and tile (i,
        // -i). For example, entity 2 gets (6,2), 80, 40, 10 and (2,-2). NetworkEntityComp is added
        // at its default.
        var e = new ECSEntity[3];
        for (int i = 0; i < 3; i++)
        {
            e[i] = em.CreateEntity(typeof(PositionComp), typeof(HealthComp), typeof(ElementalComp<TemperatureElement>), typeof(LiquidComp<WaterLiquid>), typeof(NetworkEntityComp), typeof(TilePositionComp));
            em.SetComponent(e[i], new PositionComp { position = new Unity.Mathematics.float2(i * 3, i) });
            em.SetComponent(e[i], new HealthComp { currentHealth = 100 - i * 10 });
            em.SetComponent(e[i], new ElementalComp<TemperatureElement> { compAmount = i * 20 });
            em.SetComponent(e[i], new LiquidComp<WaterLiquid> { compAmount = i * 5 });
            em.SetComponent(e[i], new TilePositionComp { position = new TilePosition { x = i, y = -i } });
        }
        Step(universe, "3 entities created");
        // The damage is enqueued as a trigger, so it only takes effect during the frame that the
        // next Step runs.
        world.GetSystem<HealthSystem>().GetTriggerBuffer<DamageTrigger>().EnqueueTrigger(e[0], new DamageTrigger { damageAmount = 25 }, 0);
        Step(universe, "entity 0 damaged by 25");
        em.SetComponent(e[1], new PositionComp { position = new Unity.Mathematics.float2(7, 7) });
        em.SetComponent(e[1], new TilePositionComp { position = new TilePosition { x = 7, y = 7 } });
        Step(universe, "entity 1 moved to 7,7");
        em.DestroyEntity(e[2]);
        Step(universe, "entity 2 destroyed");
    }

    static void Step(GameUniverse universe, string what)
    {
        EngineHost.RunFrame();
        Console.WriteLine($"-- {what}; frame {TimeUtil.gameFrame}, checksums:");
        // Index i of the sums maps back to its component type through
        // ECSComponentId.GetIdFromIndex; an empty result prints none.
        var sums = universe.GetComponentChecksums(Unity.Collections.Allocator.Temp);
        for (int i = 0; i < sums.Length; i++)
            Console.WriteLine($"  {ECSComponentId.GetIdFromIndex(i).type.GetFriendlyTypeName()} {sums[i]}");
        if (sums.Length == 0)
            Console.WriteLine("  none");
    }
}
