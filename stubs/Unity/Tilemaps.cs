// Stand-in for Unity's UnityEngine.Tilemaps: a Tilemap keeps its tiles by cell (SetTile with null
// removes one); TileBase is the tile asset.
using System.Collections.Generic;

namespace UnityEngine.Tilemaps
{
    public class TileBase : ScriptableObject
    {
    }

    public class Tilemap : Behaviour
    {
        readonly Dictionary<Vector3Int, TileBase> _tiles = new Dictionary<Vector3Int, TileBase>();

        public void SetTile(Vector3Int position, TileBase tile)
        {
            if (tile == null)
                _tiles.Remove(position);
            else
                _tiles[position] = tile;
        }

        public TileBase GetTile(Vector3Int position) => _tiles.TryGetValue(position, out var t) ? t : null;
    }
}
