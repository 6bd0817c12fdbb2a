/*
 * Registers the inventory systems of a game world group in sequence: inventory data, entity
 * descriptions from mods and from the database, projectile handle cleanup, then the inventory
 * system.
 */
using GGECS.Systems;
using Inventory;

public class DetTestInventorySystemGroup : GameWorldSystemGroup
{
    protected override void AddGroupSystems()
    {
        AddSystem<InventoryDataSystem>();
        
        //this can be used for mods
        AddSystem<CreateEntityDescModSystem>();
        
        AddSystem<CreateEntityDescDatabaseSystem>();
        AddSystem<ProjectileHandleCleanupSystem>();
        AddSystem<InventorySystem>();
    }
}
