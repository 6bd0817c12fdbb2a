// Stand-in for the game's inventory (Inventory, Inventory.Unity): a small cell store per world.
// An entity's cells are made from its InventoryComp's default loadout on first use; a cell holds
// one item kind and a count. The inventory system turns drop-item commands into entities.
using System.Collections.Generic;
using System.Linq;
using Unity.Mathematics;
using GGECS;
using GGECS.Systems;
using GGUtil;

namespace Inventory
{
    public enum ItemType { Any }

    public struct InventoryGroup
    {
        public ItemType cellType;
        public int cellCount;
    }

    public class LoadoutData
    {
        public readonly List<InventoryGroup> groups;

        public LoadoutData(List<InventoryGroup> groups) { this.groups = groups; }
    }

    public struct InventoryComp { public LoadoutData defaultLoadoutData; }
    public struct AutoCreateInventoryComp { }
    public struct AutoDestroyInventoryComp { }

    public struct ItemAssetHandle
    {
        public AssetHandle<Unity.StaticItem> asset;

        public ItemAssetHandle(AssetHandle<Unity.StaticItem> asset) { this.asset = asset; }
    }

    // A cell's content: no item when count is 0.
    public struct InventoryItem
    {
        public ItemAssetHandle item;
        public int count;
    }

    public class InventoryData
    {
        private class Cell
        {
            public ItemType type;
            public InventoryItem content;
        }

        private readonly EntityManager _entityManager;
        private readonly List<Cell> _cells = new List<Cell>();
        private readonly Dictionary<ECSEntity, List<int>> _entityCells = new Dictionary<ECSEntity, List<int>>();

        internal InventoryData(EntityManager entityManager) { _entityManager = entityManager; }

        internal List<int> GetCells(ECSEntity entity)
        {
            if (!_entityCells.TryGetValue(entity, out var ids))
            {
                ids = new List<int>();
                var loadout = _entityManager.GetComponent<InventoryComp>(entity).defaultLoadoutData;
                foreach (var group in loadout?.groups ?? new List<InventoryGroup>())
                    for (int i = 0; i < group.cellCount; i++)
                    {
                        ids.Add(_cells.Count);
                        _cells.Add(new Cell { type = group.cellType });
                    }
                _entityCells[entity] = ids;
            }
            return ids;
        }

        internal ItemType GetCellType(int cellId) => _cells[cellId].type;

        public InventoryItem GetItemFromCell(int cellId) => cellId < 0 ? default : _cells[cellId].content;
        public bool IsItemValid(InventoryItem item) => item.count > 0;
        public int GetItemCount(InventoryItem item) => item.count;

        public void RemoveItemsFromCell(int cellId, int amount)
        {
            var cell = _cells[cellId];
            cell.content.count -= amount;
            if (cell.content.count <= 0)
                cell.content = default;
        }

        // Cells holding the same item (or an empty one) merge into cell2; different items swap
        // unless addOnly. The amounts are what each cell then holds.
        public void AddOrSwapCells(int cell1, int cell2, bool addOnly, out int cell1Amount, out int cell2Amount)
        {
            var a = _cells[cell1];
            var b = _cells[cell2];
            if (a.content.count == 0 || b.content.count == 0 || a.content.item.asset.id == b.content.item.asset.id)
            {
                var item = a.content.count > 0 ? a.content.item : b.content.item;
                b.content = new InventoryItem { item = item, count = a.content.count + b.content.count };
                a.content = default;
            }
            else if (!addOnly)
                (a.content, b.content) = (b.content, a.content);
            cell1Amount = a.content.count;
            cell2Amount = b.content.count;
        }

        internal bool AddToCell(int cellId, ItemAssetHandle item, int amount)
        {
            var cell = _cells[cellId];
            if (cell.content.count > 0 && cell.content.item.asset.id != item.asset.id)
                return false;
            cell.content = new InventoryItem { item = item, count = cell.content.count + amount };
            return true;
        }
    }

    public struct InventoryHelper : IWorldShared
    {
        public InventoryData inventoryData;

        public void Init(ECSWorld world) { inventoryData = new InventoryData(world.entityManager); }

        // The index-th cell of the entity whose type is cellType (ItemType.Any matches any cell);
        // -1 when there is none.
        public int GetRestrictedCellId(ECSEntity entity, ItemType cellType, int index)
        {
            var data = inventoryData;
            var cells = data.GetCells(entity).Where(c => cellType == ItemType.Any || data.GetCellType(c) == cellType).ToList();
            return index < cells.Count ? cells[index] : -1;
        }

        // Stacks onto the first cell holding the same item, else fills the first empty cell.
        public bool AddItemToInventory(ECSEntity entity, ItemAssetHandle item, int amount)
        {
            var data = inventoryData;
            var cells = data.GetCells(entity);
            foreach (var c in cells.Where(c => data.GetItemFromCell(c).count > 0).Concat(cells))
                if (data.AddToCell(c, item, amount))
                    return true;
            return false;
        }
    }

    public class InventoryHelperBuilder { }

    // An item lying in the world.
    public struct DropItemComp
    {
        public ItemAssetHandle item;
        public int count;
        public bool isStatic;
    }

    // Each drop-item command makes, on the next update, an entity in the world with that id, with
    // a PositionComp at the drop position and the item in a DropItemComp.
    public class InventorySystem : ComponentSystem
    {
        private readonly List<(uint worldId, float2 position, DropItemComp drop)> _drops = new List<(uint, float2, DropItemComp)>();

        public void SendCreateDropItemCommand(uint worldId, float2 position, ItemAssetHandle item, int count, bool isStatic)
        {
            _drops.Add((worldId, position, new DropItemComp { item = item, count = count, isStatic = isStatic }));
        }

        protected override void OnUpdate()
        {
            foreach (var (worldId, position, drop) in _drops)
            {
                var em = GameUniverse.worlds.First(w => (uint)(byte)w.id == worldId).world.entityManager;
                var entity = em.CreateEntity();
                em.AddComponent(entity, new PositionComp { position = position });
                em.AddComponent(entity, drop);
            }
            _drops.Clear();
        }
    }
}

namespace Inventory.Unity
{
    public class StaticItem : UnityEngine.ScriptableObject
    {
        public StaticItem() { Assets<StaticItem>.Register(this); }
    }
}

// The world's inventory group: it runs the inventory system.
public class DefaultInventoryWorldSystemGroup : GameWorldSystemGroup
{
    protected override void AddGroupSystems() => AddSystem<Inventory.InventorySystem>();
}
