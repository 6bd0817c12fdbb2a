// Stand-in for the game's handler of a gameplay scene: on Start it builds the universe from the loaded
// scenes' worlds, starts it and generates the worlds; then it steps the universe every frame.
using System.Collections;
using GGECS;
using GGNet;

public class GameHandler : GameHandlerBase
{
    private GameUniverse _universe;

    private IEnumerator Start()
    {
        var universe = GetGameUniverse();
        universe.Initialize(null, NetworkSettings.defaultSettings, new GGPhys.PhysicsSettings(), CreateWorldSettings.DEFAULT, -1, false, 42);
        universe.StartUniverse();
        yield return universe.GenerateWorldsCo();
        universe.ReadyUniverse();
        _universe = universe;
    }

    private void Update()
    {
        if (_universe == null)
            return;
        _universe.BeginFrame();
        _universe.UpdateSimulation();
        _universe.UpdateVisuals();
    }

    private void OnDestroy() => _universe?.Dispose();

    public override void Quit(bool loadNewScene) { }
}
