// Stand-in for the maker's game universe: GameWorld (a MonoBehaviour in a scene that registers its
// systems), GameUniverse (builds the ECS worlds of the loaded scenes and steps them), the game
// handler, game data assets and the game clock.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Unity.Collections;
using Unity.Jobs;
using UnityEngine;
using GGECS;
using GGECS.Systems;
using GGNet;

namespace GGECS
{
    public static class TimeUtil
    {
        public static long gameFrame { get; internal set; }
        public static int framesPassed { get; internal set; } = 1;
        public static float deltaTime { get; internal set; } = 1f / 60f;
    }

    public interface IWorldCreator
    {
        JobHandle ScheduleCreateWorld(GGWorldGen.GeneratedWorld worldToCreate, CreateWorldSettings settings, JobHandle handle);
    }

    public struct CreateWorldSettings
    {
        public static readonly CreateWorldSettings DEFAULT = new CreateWorldSettings();
    }
}

namespace GGWorldGen
{
    public class GeneratedWorld { }
}

/// <summary>
/// A world in a scene. Its systems run in the order it registers them.
/// </summary>
public abstract class GameWorld : MonoBehaviour
{
    internal static readonly List<GameWorld> loaded = new List<GameWorld>();

    public bool isPersistent;
    public ECSWorld world { get; private set; }
    public int id { get; internal set; }
    public GGPhys.PhysicsWorld physicsWorld { get; private set; }
    public bool alwaysActiveForSimulation { get; set; }
    internal readonly List<Type> checksumComponents = new List<Type>();
    private List<ECSSystemBase> _systems;

    protected abstract void AddWorldSystems();
    protected abstract void AddComponentsToChecksum();

    protected void AddSystem<T>() where T : ECSSystemBase, new() => _systems.Add(world.CreateSystem<T>());

    protected void AddChecksumComponent<T>() where T : struct => checksumComponents.Add(typeof(T));

    private void Awake() => loaded.Add(this);

    private void OnDestroy() => loaded.Remove(this);

    internal void Create(int id)
    {
        this.id = id;
        world = new ECSWorld { gameWorld = this };
        physicsWorld = new GGPhys.PhysicsWorld();
        _systems = new List<ECSSystemBase>();
        checksumComponents.Clear();
        world.CreateSystem<GameWorldSystem>().gameWorld = this;
        AddWorldSystems();
        AddComponentsToChecksum();
    }

    public IReadOnlyList<ECSSystemBase> registeredSystems => _systems;

    internal void UpdateSystems(bool presentation)
    {
        foreach (var system in _systems)
            if (system is PresentationSystemBase == presentation)
                system.Update();
        world.Playback();
        physicsWorld.FlushBuffers();
    }

    /// <summary>
    /// Hands a focus loss to the world's presentation systems.
    /// </summary>
    public void LoseFocus()
    {
        foreach (var system in world.systems.OfType<PresentationSystemBase>())
            system.FocusLost();
    }
}

/// <summary>
/// The system every world holds first; it points back at its GameWorld.
/// </summary>
public class GameWorldSystem : ComponentSystem
{
    public GameWorld gameWorld { get; internal set; }
}

/// <summary>
/// A group runs its systems in place, in the order it adds them.
/// </summary>
public abstract class GameWorldSystemGroup : ComponentSystem
{
    private readonly List<ECSSystemBase> _systems = new List<ECSSystemBase>();

    protected abstract void AddGroupSystems();

    protected void AddSystem<T>() where T : ECSSystemBase, new() => _systems.Add(world.CreateSystem<T>());

    internal override void Create()
    {
        AddGroupSystems();
        base.Create();
    }

    protected override void OnUpdate()
    {
        foreach (var system in _systems)
            system.Update();
    }
}

public class GameUniverse
{
    public static List<GameWorld> worlds { get; private set; } = new List<GameWorld>();
    public static GameWorld mainWorld { get; private set; }
    public static GameWorld persistentWorld { get; private set; }
    public static bool isValid { get; private set; }

    private List<Type> _checksumTypes = new List<Type>();

    /// <summary>
    /// Builds the ECS worlds of the loaded scenes; the persistent one is marked on its GameWorld.
    /// </summary>
    public void Initialize(object saveData, NetworkSettings netSettings, GGPhys.PhysicsSettings physicsSettings, CreateWorldSettings createSettings, int playerId, bool isClient, int randSeed)
    {
        TimeUtil.gameFrame = 0;
        TimeUtil.deltaTime = 1f / netSettings.framesPerSecond;
        worlds = GameWorld.loaded.OrderBy(w => w.isPersistent ? 0 : 1).ToList();
        persistentWorld = worlds.FirstOrDefault(w => w.isPersistent);
        mainWorld = worlds.FirstOrDefault(w => !w.isPersistent);
        for (int i = 0; i < worlds.Count; i++)
            worlds[i].Create(i);
        _checksumTypes = worlds.SelectMany(w => w.checksumComponents).Distinct().ToList();
        TypeManager.Pin(_checksumTypes);
        isValid = true;
    }

    public void StartUniverse()
    {
        foreach (var world in worlds)
            foreach (var system in world.world.systems)
                system.Start();
    }

    public IEnumerator GenerateWorldsCo()
    {
        foreach (var world in worlds)
        {
            foreach (var creator in world.world.systems.OfType<IWorldCreator>())
                creator.ScheduleCreateWorld(new GGWorldGen.GeneratedWorld(), CreateWorldSettings.DEFAULT, default).Complete();
            world.world.Playback();
            world.physicsWorld.FlushBuffers();
            yield return null;
        }
    }

    public void ReadyUniverse() { }

    public void BeginFrame()
    {
        TimeUtil.gameFrame++;
    }

    public void UpdateSimulation()
    {
        foreach (var world in worlds)
            world.UpdateSystems(false);
    }

    public void UpdateVisuals()
    {
        foreach (var world in worlds)
            world.UpdateSystems(true);
    }

    public void CompleteAllJobs() { }

    /// <summary>
    /// One checksum per checksummed component type, indexed by the type's component index.
    /// </summary>
    public NativeArray<uint> GetComponentChecksums(Allocator allocator)
    {
        var checksums = new NativeArray<uint>(_checksumTypes.Count, allocator);
        foreach (var world in worlds)
            foreach (var type in world.checksumComponents)
            {
                int index = TypeManager.GetIndex(type);
                checksums[index] = checksums[index] * 31 + world.world.entityManager.GetChecksum(type);
            }
        return checksums;
    }

    public void Dispose()
    {
        foreach (var world in worlds)
            foreach (var system in world.world.systems)
                system.Destroy();
        isValid = false;
        TimeUtil.gameFrame = 0;
        worlds = new List<GameWorld>();
        mainWorld = persistentWorld = null;
    }
}

/// <summary>
/// The game's handler of a gameplay scene: it owns the universe.
/// </summary>
public abstract class GameHandlerBase : MonoBehaviour
{
    private GameUniverse _universe;

    public GameUniverse GetGameUniverse() => _universe ??= new GameUniverse();

    public abstract void Quit(bool loadNewScene);
}

/// <summary>
/// A game data asset; GameDataCache finds each one by its type.
/// </summary>
public abstract class GameData : ScriptableObject
{
    protected GameData()
    {
        GameDataCache.all.Add(this);
    }
}

public static class GameDataCache
{
    internal static readonly List<GameData> all = new List<GameData>();

    public static IEnumerator InitializeCache()
    {
        yield break;
    }

    public static T GetGameData<T>(object requester) where T : GameData
    {
        return all.OfType<T>().LastOrDefault(d => d != null);
    }
}
