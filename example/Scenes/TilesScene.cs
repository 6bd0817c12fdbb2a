// Scene `tiles`: an EdTestWorld universe whose TestSetTileColorGameData holds a Tilemap and a tile; entities with TilePositionComp appear, one is destroyed, the world loses focus; then without a tilemap and without a tile.
using System;
using System.Linq;
using GGECS;
using UnityEngine;
using UnityEngine.Tilemaps;

public static class TilesScene
{
    public const string Name = "tiles";
    /// <summary>
    /// The second cell, (2,1), is the one Show destroys.
    /// </summary>
    static readonly (int x, int y)[] Cells = { (0, 0), (2, 1), (-3, 4) };

    public static void Run(string[] args)
    {
        // There are three runs: the full setup, no tilemap on the data, and no tile.
        Show(true, true);
        Show(false, true);
        Show(true, false);
    }

    public static void Show(bool withTilemap, bool withTile)
    {
        Console.WriteLine($"== tilemap: {withTilemap}, tile: {withTile}");
        Tilemap tilemap = null;
        WorldsScene.Load(typeof(EdTestWorld), () =>
        {
            var data = ScriptableObject.CreateInstance<TestSetTileColorGameData>();
            // The Tilemap is made even when data.tm is left null, so Step still has one to read
            // and can show that nothing was drawn.
            tilemap = new GameObject("Tilemap").AddComponent<Tilemap>();
            data.tm = withTilemap ? tilemap : null;
            data.tile = withTile ? ScriptableObject.CreateInstance<TileBase>() : null;
        });
        var game = GameUniverse.mainWorld;
        var em = game.world.entityManager;
        // Select only sets the count here: one entity per cell, with c unused.
        var entities = Cells.Select(c => em.CreateEntity(typeof(TilePositionComp))).ToArray();
        for (int i = 0; i < Cells.Length; i++)
            em.SetComponent(entities[i], new TilePositionComp { position = new TilePosition { x = Cells[i].x, y = Cells[i].y } });
        Step(tilemap, "3 entities appear", true);
        em.DestroyEntity(entities[1]);
        Step(tilemap, "entity at 2,1 destroyed", true);
        game.LoseFocus();
        // Focus loss is printed without running a frame, and the following Step then runs one.
        Step(tilemap, "focus lost", false);
        Step(tilemap, "next frame", true);
    }

    static void Step(Tilemap tilemap, string what, bool frame)
    {
        if (frame)
            EngineHost.RunFrame();
        // Only the three known cells are checked, at z 0.
        var drawn = Cells.Where(c => tilemap.GetTile(new Vector3Int(c.x, c.y, 0)) != null);
        Console.WriteLine($"-- {what}: tiles [{string.Join(" ", drawn.Select(c => $"{c.x},{c.y}"))}]");
    }
}
