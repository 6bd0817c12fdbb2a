/*
 * Commands are queued as prefab and position and turned into entities on the system's next update.
 * The prefab's ECSGameObject builds a description, its PositionComp is replaced with the sent
 * position, and the world transaction creates the entity. The queue is cleared after every update,
 * so each command makes one entity.
 */
using System.Collections.Generic;
using GGECS.Systems;
using GGECS.Unity;
using Unity.Collections;
using Unity.Mathematics;
using UnityEngine;

namespace GameplayTests
{
    /// <summary>
    /// Creates the entity of each prefab it is sent, at the sent position, on its next update.
    /// </summary>
    public class CreateTestEntityCmdSystem : ComponentSystem
    {
        private readonly List<(GameObject prefab, float2 position)> _commands = new List<(GameObject, float2)>();

        public void SendCreateTestEntityCommand(GameObject prefab, float2 position)
        {
            _commands.Add((prefab, position));
        }

        protected override void OnUpdate()
        {
            foreach (var command in _commands)
            {
                var desc = command.prefab.GetComponent<ECSGameObject>().CreateEntityDesc(world, Allocator.Temp);
                // pos is a copy of the struct, so the new position only reaches the description
                // through SetComponentData.
                var pos = desc.GetComponentData<PositionComp>();
                pos.position = command.position;
                desc.unsafeDesc.SetComponentData(pos);

                GetWorldTransaction().CreateEntity(desc.unsafeDesc);
                // The description is disposed once it has been passed to CreateEntity.
                desc.Dispose();
            }

            _commands.Clear();
        }
    }
}
