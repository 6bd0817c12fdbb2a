// Scene `spawn-items`: TestSpawnItems in an EdTestWorld run by the game's handler; its button drops each listed item (one entry null) into the world in a grid of 2 rows.
using System;
using System.Linq;
using GGECS;
using Inventory;
using Inventory.Unity;
using Unity.Collections;
using UnityEngine;
using UnityEngine.UI;

public static class SpawnItemsScene
{
    public const string Name = "spawn-items";
    /// <summary>
    /// The field is static so that Run can reach the button built inside Load's callback.
    /// </summary>
    public static Button button;

    public static void Run(string[] args)
    {
        var s = Load();
        // A null slot prints as (none).
        Console.WriteLine("items: " + string.Join(", ", s.items.Select(i => i == null ? "(none)" : i.name)));
        button.onClick.Invoke();
        EngineHost.RunFrame();
        Console.WriteLine("-- SpawnItems clicked; drop items:");
        foreach (var line in Drops())
            Console.WriteLine("  " + line);
    }

    /// <summary>
    /// Each entity with DropItemComp is read, and its item name is found by matching the asset id
    /// against all StaticItem assets. A line reads "name xcount at (x, y)". First throws if no
    /// asset matches.
    /// </summary>
    public static string[] Drops()
    {
        var em = GameUniverse.mainWorld.world.entityManager;
        var e = em.CreateDefaultEntityQuery(CompType.ReadOnly<DropItemComp>()).GetEntitiesArray(Allocator.Temp);
        var names = GGUtil.Assets<StaticItem>.GetAssets();
        return Enumerable.Range(0, e.Length).Select(i => (d: em.GetComponent<DropItemComp>(e[i]), p: em.GetComponent<PositionComp>(e[i]).position))
            .Select(x => $"{names.First(a => a.handle.id == x.d.item.asset.id).asset.name} x{x.d.count} at ({x.p.x}, {x.p.y})").ToArray();
    }

    public static TestSpawnItems Load()
    {
        TestSpawnItems s = null;
        WorldsScene.Load(typeof(EdTestWorld), () =>
        {
            ScriptableObject.CreateInstance<TestSetTileColorGameData>();
            s = new GameObject("TestSpawnItems").AddComponent<TestSpawnItems>();
            // The start point (10,5), spacing 1.5 and 2 rows are the grid settings that SpawnItems
            // reads.
            s.startPostion = new Vector3(10, 5);
            s.spaceBetweenItems = 1.5f;
            s.rows = 2;
            // There are five slots with a null in the middle, so the output shows how SpawnItems
            // treats an empty slot.
            s.items = new[] { "Sword", "Potion", null, "Wand", "Gem" }.Select(n =>
            {
                if (n == null)
                    return null;
                var item = ScriptableObject.CreateInstance<StaticItem>();
                item.name = n;
                return item;
            }).ToArray();
            button = new GameObject("SpawnItemsButton").AddComponent<Button>();
            button.onClick.AddListener(s.SpawnItems);
        });
        return s;
    }
}
