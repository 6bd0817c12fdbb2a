/*
 * Holds the tilemap and the tile that TestSetTileColorSystem paints with.
 */
using UnityEngine.Tilemaps;

public class TestSetTileColorGameData : GameData
{
    public Tilemap tm;
    public TileBase tile;
}
