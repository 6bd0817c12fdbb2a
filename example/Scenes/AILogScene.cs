// Scene `ai-log TEXT...`: in a CJTestWorld universe, one entity per TEXT enters an AI state whose AIDebugLogState holds it; the entities then exit, one a frame.
using System;
using System.Linq;
using GGAI;
using UnityEngine;

public static class AILogScene
{
    public const string Name = "ai-log";

    public static void Run(string[] args)
    {
        if (args.Length == 0)
            args = new[] { "patrol", "chase the player", "a text longer than FixedString32 holds" };
        WorldsScene.Load(typeof(CJTestWorld));
        var world = GameUniverse.mainWorld.world;
        var entities = args.Select(_ => world.entityManager.CreateEntity()).ToArray();
        for (int i = 0; i < args.Length; i++)
        {
            var state = new GameObject("State " + i).AddComponent<AIDebugLogState>();
            state.output = args[i];
            AIStates.Enter(world, entities[i], state);
            EngineHost.RunFrame();
        }
        foreach (var entity in entities)
        {
            AIStates.Exit<DebugLogState>(world, entity);
            EngineHost.RunFrame();
        }
    }
}
