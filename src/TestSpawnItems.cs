/*
 * Lays out each non-null item on a grid and sends a drop item command for it through
 * InventorySystem. OnPlayerStart fetches that system, so SpawnItems needs OnPlayerStart to have
 * run first.
 */
using UnityEngine;

public class TestSpawnItems : PlayerBehaviour
{
    public Vector3 startPostion;
    public float spaceBetweenItems;
    public int rows;
    public Inventory.Unity.StaticItem[] items;

    private Inventory.InventorySystem _inventorySystem;

    public void SpawnItems()
    {
        // Casting to byte keeps only the low 8 bits of the world id before it widens to uint.
        uint worldSystemId = (uint)(byte)world.GetSystem<GameWorldSystem>().gameWorld.id;

        for (int i = 0; i < items.Length; i += 1)
        {
            if (items[i] != null)  
            {
                Vector2 pos = Vector2.zero;

                // i / rows gives the column and i % rows gives the row, so columns fill first.
                // With rows 3, i = 4 lands at start + (s, s). A rows value of 0 would divide by
                // zero.
                pos.x = startPostion.x + (i / rows) * spaceBetweenItems;
                pos.y = startPostion.y + (i % rows) * spaceBetweenItems;

                var itemHandle = new Inventory.ItemAssetHandle(GGUtil.Assets<Inventory.Unity.StaticItem>.Get(items[i]));
                _inventorySystem.SendCreateDropItemCommand(worldSystemId, pos, itemHandle, 1, true);
            }
        }
    }

    protected override void OnPlayerStart()
    {
        _inventorySystem = world.GetSystem<Inventory.InventorySystem>();
    }

    protected override void OnPlayerUpdate()
    {

    }
}
