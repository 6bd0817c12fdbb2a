/*
 * Registers the world-side inventory systems of a game world group: item data and creation, entity
 * and projectile description sources including mods, the network item database, the inventory
 * system, optional automatic inventory creation and destruction, and drop item cleanup, creation
 * and static handling.
 */
using GGECS.Systems;
using Inventory;

public class DetTestWorldInventorySystemGroup : GameWorldSystemGroup
{
    protected override void AddGroupSystems()
    {
        AddSystem<WorldInventoryDataSystem>();
        
        AddSystem<WorldItemCreatorSystem>();
        
        //this is for if mods are involved
        AddSystem<WorldCreateEntityDescDatabaseSystem>();
        AddSystem<WorldProjectileDescSystem>();
        AddSystem<WorldCreateEntityDescModSystem>();
        
        AddSystem<WorldItemNetworkDatabase>();
        
        AddSystem<InventorySystem>();
        //optional
        AddSystem<AutoCreateAndDestroyInventorySystem>();
        AddSystem<CleanUpDropItemsSystem>();
        AddSystem<CreateDropItemSystem>();
        AddSystem<StaticDropItemSystem>();
    }
}
