// Scene `inactive-color`: ChangeColorIfInactive on GameObjects tied to entities inside and outside the active chunks, with no position, and in a world without a SimulationChunkSystem; two entities then swap places.
using System;
using System.Collections.Generic;
using GGECS;
using GGECS.Unity;
using Unity.Mathematics;
using UnityEngine;

public static class InactiveColorScene
{
    public const string Name = "inactive-color";
    /// <summary>
    /// Cleared at the start of Run; the renderers are printed in the order Add was called.
    /// </summary>
    static readonly List<SpriteRenderer> Renderers = new List<SpriteRenderer>();

    public static void Run(string[] args)
    {
        Renderers.Clear();
        WorldsScene.Load(typeof(CJTestWorld));
        var world = GameUniverse.mainWorld.world;
        var inside = Add(world, "A", new float2(5, 5));
        var outside = Add(world, "B", new float2(100, 0));
        Add(world, "C, no position", null);
        // A fresh ECSWorld, made for this entity alone.
        Add(new ECSWorld(), "D, world without chunk system", new float2(100, 0));
        Show("A at 5,5, B and D at 100,0");
        world.entityManager.SetComponent(inside, new PositionComp { position = new float2(-60, 5) });
        world.entityManager.SetComponent(outside, new PositionComp { position = new float2(20, -30) });
        Show("A moved to -60,5, B to 20,-30");
    }

    static ECSEntity Add(ECSWorld world, string name, float2? position)
    {
        var go = new GameObject(name);
        go.AddComponent<ChangeColorIfInactive>();
        // Fetched after ChangeColorIfInactive is added; this code never adds a SpriteRenderer
        // itself.
        Renderers.Add(go.GetComponent<SpriteRenderer>());
        // With no position the entity is created without PositionComp, and the SetComponent call
        // that follows gets default(float2).
        var entity = position == null ? world.entityManager.CreateEntity() : world.entityManager.CreateEntity(typeof(PositionComp));
        world.entityManager.SetComponent(entity, new PositionComp { position = position ?? default });
        go.AddComponent<ECSGameObject>().Associate(world, entity);
        return entity;
    }

    static void Show(string what)
    {
        EngineHost.RunFrame();
        Console.WriteLine("-- " + what);
        foreach (var r in Renderers)
            Console.WriteLine($"  {r.name}: {(r.color == Color.white ? "white" : r.color == Color.grey ? "grey" : r.color.ToString())}");
    }
}
