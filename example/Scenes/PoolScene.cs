// Scene `pool`: a pooled prefab whose root and children carry ECS component behaviours and RemoveECSBehaviors; the pool creates two objects; prints the components right after and once the frame ends.
using System;
using System.Linq;
using GGECS.Unity;
using GGUtil;
using UnityEngine;
using UnityPooler;

public static class PoolScene
{
    public const string Name = "pool";

    public static void Run(string[] args)
    {
        WorldsScene.Load(typeof(CJTestWorld));
        var prefab = BuildPrefab();
        var pool = new GameObjectPool(prefab);
        // Two objects are taken from the pool, built from the same prefab.
        var objects = new[] { pool.Get(), pool.Get() };
        Show("created", objects);
        // Components are printed before and after a frame, so any change that waits for the frame
        // shows up in the second listing.
        EngineHost.RunFrame();
        Show("after the frame", objects);
        // The prefab is printed last to show whether it kept its own components.
        Show("the prefab", prefab);
    }

    public static GameObject BuildPrefab()
    {
        var root = EngineHost.CreatePrefab("Barrel");
        root.AddComponent<SpriteRenderer>();
        root.AddComponent<ECSGameObject>();
        root.AddComponent<ECSComponentBehaviour<PositionComp>>();
        root.AddComponent<ECSComponentBehaviour<HealthComp>>();
        root.AddComponent<RemoveECSBehaviors>();
        var lid = new GameObject("Lid");
        lid.transform.SetParent(root.transform);
        // Lid and its child Flame nest under the root, so the listings include them.
        lid.AddComponent<ECSComponentBehaviour<TilePositionComp>>();
        var flame = new GameObject("Flame");
        flame.transform.SetParent(lid.transform);
        flame.AddComponent<ParticleSystem>();
        flame.AddComponent<ECSComponentBehaviour<ElementalComp<TemperatureElement>>>();
        return root;
    }

    static void Show(string what, params GameObject[] objects)
    {
        Console.WriteLine("-- " + what);
        // includeInactive is true so inactive children are listed too; Transform is left out of
        // each line.
        foreach (var t in objects.SelectMany(o => o.GetComponentsInChildren<Transform>(true)))
            Console.WriteLine($"  {t.name}: {string.Join(", ", t.GetComponents<Component>().Where(c => !(c is Transform)).Select(c => c.GetType().GetFriendlyTypeName()))}".TrimEnd());
    }
}
