/*
 * Drives inventory operations across many entities for a determinism check: it creates entities
 * with a one-cell inventory, then runs a set number of random give, remove or swap operations each
 * frame. World creation syncs and copies every StaticItem asset handle into _allItems. It then
 * builds an archetype with inventory and position components and a loadout of one Any-type cell,
 * and schedules one creation job inside the EntityCommandBuffer dependency. From frame 5 onward,
 * OnUpdate picks actions and targets on the main thread from a generator seeded by the frame. It
 * schedules each action as its own small job chained on the previous handle, so they apply in the
 * order drawn. _allItems is filled only during world creation, which must run before the first
 * action.
 */
using System.Collections.Generic;
using Unity.Burst;
using GGECS;
using GGECS.Systems;
using GGUtil;
using GGUtil.Math;
using GGWorldGen;
using Inventory;
using Inventory.Unity;
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;
using ItemType = Inventory.ItemType;

namespace DeterminismTest
{
    public class DetTestInventoryGameData : GameData
    {
        /// <summary>
        /// Entities created at world build, and random operations attempted each frame once the
        /// warm-up ends.
        /// </summary>
        public int entitiesToCreate = 100;
        public int operationsPerFrame = 10;
    }
    
    public class DetTestInventorySystem : JobComponentSystemWithData<DetTestInventoryGameData>, IWorldCreator
    {
        private DefaultEntityQuery _query;
        //The items we can use during this test
        private AssetHandle<StaticItem>[] _allItems;

        protected override void OnCreate()
        {
            _query = CreateDefaultEntityQuery(CompType.ReadOnly<InventoryComp>());
            UsesHelper<InventoryHelper>();
            UsesWorldTransaction();
        }
        
        public JobHandle ScheduleCreateWorld(GeneratedWorld worldToCreate, CreateWorldSettings settings, JobHandle handle)
        {
            //Sync before getting world and asset data
            handle.Complete();
            var ecsWorld = GameUniverse.persistentWorld.world;
            
            var assets = Assets<StaticItem>.GetAssets();

            // One slot per StaticItem asset; give actions later pick from it by random index.
            _allItems = new AssetHandle<StaticItem>[assets.Length];
            
            for (var i = 0; i < assets.Length; i++)
            {
                _allItems[i] = assets[i].handle;
            }
            
            var archetypeDesc = new EntityArchetypeDesc(typeof(InventoryComp), typeof(AutoCreateInventoryComp), typeof(AutoDestroyInventoryComp),typeof(PositionComp));
            var archetype = entityManager.GetArchetype(archetypeDesc);
            
            // Every entity's default loadout is a single cell that accepts any item type; later
            // jobs always address cell 0 of type Any, which is this cell.
            var group = new InventoryGroup{ cellType = ItemType.Any, cellCount = 1};
            var list = new List<InventoryGroup> { group };
            var loadoutData = new LoadoutData(list);

            var job = new CreateEntitiesJob
            {
                numToCreate = data.entitiesToCreate,
                archetype = archetype,
                loadoutData = loadoutData,
                transaction = GetWorldTransaction()
            };

            // The job waits for earlier users of the EntityCommandBuffer data and is then
            // registered as a user itself, so later work on that data waits for entity creation.
            handle = JobHandle.CombineDependencies(handle, world.externalDataDepManager.GetDependency<EntityCommandBuffer>(false));
            handle = job.Schedule(handle);
            world.externalDataDepManager.AddDependency<EntityCommandBuffer>(handle, false);

            return handle;
        }
        
        protected override JobHandle OnUpdate(JobHandle handle)
        {
            if (TimeUtil.gameFrame < 5)
                return handle; //Wait till a few frames to let things settle a little bit

            // Seeded only by system id and frame, so the same frame always yields the same list of
            // actions and targets.
            var random = MathUtil.GetRandom(systemId, MathUtil.GetRandomSeed(TimeUtil.gameFrame));
            // Entity values are copied into each job's fields, so this Temp array can be disposed
            // once scheduling ends, even while the jobs are still pending.
            var queryArray = _query.GetEntitiesArray(Allocator.Temp);
            
            for (var i = 0; i < data.operationsPerFrame; i++)
            {
                // 0 gives an item, 1 removes items, 2 swaps two entities' cells.
                var action = random.NextInt(0, 3);

                //Give an item
                if (action == 0)
                {
                    var randomEntityIndex = random.NextInt(0, queryArray.Length);
                    var entity = queryArray[randomEntityIndex];
                    
                    var randomItemIndex = random.NextInt(0, _allItems.Length);
                    // The item is chosen from the asset handles gathered at world creation.
                    var item = new ItemAssetHandle(_allItems[randomItemIndex]);
                    
                    // Each job is chained on the previous handle, so inventory changes within a
                    // frame never run in parallel.
                    handle = new GiveItemJob
                    {
                        entity = entity,
                        itemToGive = item,
                        inventoryHelper = GetHelper<InventoryHelper>(),
                        gameFrame = TimeUtil.gameFrame,
                        systemId = systemId
                    }.Schedule(handle);

                }
                //Remove an item
                else if (action == 1)
                {
                    var randomEntityIndex = random.NextInt(0, queryArray.Length);
                    var entity = queryArray[randomEntityIndex];
                    
                    handle = new RemoveItemJob()
                    {
                        entity = entity,
                        inventoryHelper = GetHelper<InventoryHelper>(),
                        gameFrame = TimeUtil.gameFrame,
                        systemId = systemId
                    }.Schedule(handle);
                    
                }
                //Swap items
                else if (action == 2)
                {
                    var randomEntityIndex = random.NextInt(0, queryArray.Length);
                    var entity1 = queryArray[randomEntityIndex];
                    
                    var randomEntityIndex2 = random.NextInt(0, queryArray.Length);
                    var entity2 = queryArray[randomEntityIndex2];
                    
                    // When both draws hit the same entity nothing is scheduled, but both draws are
                    // still used up, so the rest of the frame's sequence does not shift.
                    if(entity1 != entity2)
                    {
                        handle = new SwapItemsJob()
                        {
                            entity1 = entity1,
                            entity2 = entity2,
                            inventoryHelper = GetHelper<InventoryHelper>()
                        }.Schedule(handle);
                    }

                }
            }
            
            queryArray.Dispose();
            return handle;
        }
        
        [BurstCompile]
        private struct CreateEntitiesJob : IJob
        {
            public int numToCreate;
            public EntityArchetype archetype;
            public LoadoutData loadoutData;
            public EntityManagerTransaction transaction;
            
            public void Execute()
            {
                for (var i = 0; i < numToCreate; i++)
                {
                    var entity = transaction.CreateEntity(archetype);
                    // Only InventoryComp gets a value here; the other archetype components keep
                    // their defaults.
                    var inventoryComp = new InventoryComp
                    {
                        defaultLoadoutData = loadoutData
                    };
                    transaction.SetComponent(entity, inventoryComp);
                }
            }
        }
        
        [BurstCompile]
        private struct GiveItemJob : IJob
        {
            public ECSEntity entity;
            public ItemAssetHandle itemToGive;
            public InventoryHelper inventoryHelper;
            
            public long gameFrame;
            public int systemId;
            
            public void Execute()
            {
                // Reseeded from system id and frame alone, so every give job in one frame draws
                // the same amount, NextInt(1, 100).
                var random = MathUtil.GetRandom(systemId, MathUtil.GetRandomSeed(gameFrame));
                var amount = random.NextInt(1, 100); 
                inventoryHelper.AddItemToInventory(entity, itemToGive, amount);
            }
        }
        
        [BurstCompile]
        private struct RemoveItemJob : IJob
        {
            public ECSEntity entity;
            public InventoryHelper inventoryHelper;
            
            public long gameFrame;
            public int systemId;
            
            public void Execute()
            {
                // Uses the same seed as GiveItemJob, so all remove jobs in a frame share one
                // generator sequence.
                var random = MathUtil.GetRandom(systemId, MathUtil.GetRandomSeed(gameFrame));
                var cellId = inventoryHelper.GetRestrictedCellId(entity, ItemType.Any, 0);
                var item = inventoryHelper.inventoryData.GetItemFromCell(cellId);
                // An empty cell gives an invalid item, and then nothing is removed.
                if (inventoryHelper.inventoryData.IsItemValid(item))
                {
                    var itemCount = inventoryHelper.inventoryData.GetItemCount(item);
                    // The amount is drawn between zero and the cell's current count; for example,
                    // with 5 items the call is NextInt(0, 5).
                    var amount = random.NextInt(0, itemCount);
                    inventoryHelper.inventoryData.RemoveItemsFromCell(cellId, amount);
                }
            }
        }
        
        [BurstCompile]
        public struct SwapItemsJob : IJob
        {
            public ECSEntity entity1;
            public ECSEntity entity2;
            public InventoryHelper inventoryHelper;
            
            public void Execute()
            {
                var cell1 = inventoryHelper.GetRestrictedCellId(entity1, ItemType.Any, 0);
                var cell2 = inventoryHelper.GetRestrictedCellId(entity2, ItemType.Any, 0);
                // Exchanges or merges the single cells of the two entities; the two out amounts
                // are discarded.
                inventoryHelper.inventoryData.AddOrSwapCells(cell1, cell2, false, out var cell1Amount, out var cell2Amount);
            }
        }
    }
}
