// Scene `spawn-enemies`: TestSpawnEnemies in an EdTestWorld run by the game's handler; its window closes, one button per enemy appears, toggles pick the location, clicks create the enemies' entities; the third spawner has no enemy.
using System;
using System.Linq;
using GameplayTests;
using GGECS;
using GGECS.Unity;
using UI;
using Unity.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class SpawnEnemiesScene
{
    public const string Name = "spawn-enemies";

    /// <summary>
    /// The window is printed before and after ToggleEnemyList, and then the buttons are listed.
    /// Three clicks follow: Slime at the default location 0, Bat after location 1 is picked, and
    /// last the spawner that has no enemy prefab.
    /// </summary>
    public static void Run(string[] args)
    {
        var s = Load();
        Console.WriteLine($"-- window {(s.enemyListContainer.gameObject.activeSelf ? "open" : "closed")}");
        s.ToggleEnemyList();
        Console.WriteLine($"-- window {(s.enemyListContainer.gameObject.activeSelf ? "open" : "closed")}, buttons:");
        foreach (var b in Buttons(s))
            Console.WriteLine($"  {b.name}: icon {b.icon.sprite?.name}, index {b.index}");
        Click(s, 0, "Slime clicked");
        Pick(s, 1);
        Click(s, 1, "location 1 picked, Bat clicked");
        Click(s, 2, "third button clicked");
    }

    /// <summary>
    /// Buttons are returned in hierarchy order under container, and Click uses these indexes.
    /// Unity's GetComponentsInChildren skips inactive objects by default, so the template button
    /// under the inactive Templates object is never among them.
    /// </summary>
    public static TestSpawnEnemyButton[] Buttons(TestSpawnEnemies s) => s.container.GetComponentsInChildren<TestSpawnEnemyButton>();

    /// <summary>
    /// Only the toggle at location is turned on; with two toggles, location 1 gives [off, on]. In
    /// Unity, setting isOn to a new value raises onValueChanged, which Load wires to
    /// SetLocationIndex.
    /// </summary>
    public static void Pick(TestSpawnEnemies s, int location)
    {
        for (int i = 0; i < s.toggles.Length; i++)
            s.toggles[i].isOn = i == location;
    }

    /// <summary>
    /// The click is invoked directly, and then a frame runs so the queued spawn can become an
    /// entity. The query lists every entity with HealthComp, so enemies from earlier clicks stay in
    /// the printout.
    /// </summary>
    public static void Click(TestSpawnEnemies s, int button, string what)
    {
        Console.WriteLine("-- " + what);
        Buttons(s)[button].GetComponent<Button>().onClick.Invoke();
        EngineHost.RunFrame();
        var em = GameUniverse.mainWorld.world.entityManager;
        var e = em.CreateDefaultEntityQuery(CompType.ReadOnly<HealthComp>()).GetEntitiesArray(Allocator.Temp);
        for (int i = 0; i < e.Length; i++)
            Console.WriteLine($"  {e[i]}: health {em.GetComponent<HealthComp>(e[i]).currentHealth} at {em.GetComponent<PositionComp>(e[i]).position}");
    }

    /// <summary>
    /// s is assigned inside the build callback that WorldsScene.Load runs while loading, so it is
    /// set once Load returns.
    /// </summary>
    public static TestSpawnEnemies Load()
    {
        TestSpawnEnemies s = null;
        WorldsScene.Load(typeof(EdTestWorld), () =>
        {
            // Only the instance's existence is needed, so no reference to it is kept, the same as
            // in WorldsScene.Run.
            ScriptableObject.CreateInstance<TestSetTileColorGameData>();
            new GameObject("EventSystem").AddComponent<EventSystem>();
            s = new GameObject("TestSpawnEnemies").AddComponent<TestSpawnEnemies>();
            s.enemyListContainer = new GameObject("EnemyList").AddComponent<UIWindow>();
            s.container = new GameObject("Container").transform;
            s.container.SetParent(s.enemyListContainer.transform);
            var templates = new GameObject("Templates");
            // The template button sits under an inactive parent, so it stays hidden and outside
            // container.
            templates.SetActive(false);
            s.enemyButtonPrefab = new GameObject("EnemyButton").AddComponent<TestSpawnEnemyButton>();
            s.enemyButtonPrefab.transform.SetParent(templates.transform);
            s.enemyButtonPrefab.icon = s.enemyButtonPrefab.gameObject.AddComponent<Image>();
            s.enemyButtonPrefab.gameObject.AddComponent<Button>().onClick.AddListener(s.enemyButtonPrefab.SpawnEnemy);
            // The third spawner has an icon but no enemy prefab, and the last Click in Run presses
            // its button.
            s.enemyList = new[] { Enemy("Slime", 30), Enemy("Bat", 12), new EnemySpawner { icon = new Sprite { name = "missing" } } };
            // This makes Location0 at (4,0,-2) and Location1 at (-6,1,10). The toggles are built
            // in the same order, so toggle i stands for location i.
            s.spawnLocations = new[] { new Vector3(4, 0, -2), new Vector3(-6, 1, 10) }.Select((p, i) => new GameObject("Location" + i) { transform = { position = p } }).ToArray();
            s.toggles = s.spawnLocations.Select(l => new GameObject(l.name + "Toggle").AddComponent<Toggle>()).ToArray();
            // Toggle 0 is turned on before any listener is added, so SetLocationIndex is not
            // called for it here.
            s.toggles[0].isOn = true;
            foreach (var t in s.toggles)
                t.onValueChanged.AddListener(s.SetLocationIndex);
        });
        return s;
    }

    /// <summary>
    /// PositionComp is left at its default and HealthComp carries the given health, and
    /// ECSGameObject gathers both when it builds the entity description. The sprite name is the
    /// lower-cased name plus -icon: Slime gives slime-icon.
    /// </summary>
    static EnemySpawner Enemy(string name, float health)
    {
        var prefab = EngineHost.CreatePrefab(name);
        prefab.AddComponent<ECSGameObject>();
        prefab.AddComponent<ECSComponentBehaviour<PositionComp>>();
        prefab.AddComponent<ECSComponentBehaviour<HealthComp>>().value.currentHealth = health;
        return new EnemySpawner { icon = new Sprite { name = name.ToLower() + "-icon" }, enemy = prefab };
    }
}
