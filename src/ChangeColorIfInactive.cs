/*
 * Tints an entity's sprite grey while the simulation chunk system reports the entity inactive and
 * white otherwise, checking on every entity update.
 */
using GGECS;
using UnityEngine;
using GGECS.Unity;

[RequireComponent(typeof(SpriteRenderer))]
public class ChangeColorIfInactive : ECSEntityBehaviour
{
    private SimulationChunkSystem _simChunkSystem;

    protected override void OnAssociatedWithECS()
    {
        _simChunkSystem = world.GetSystem<SimulationChunkSystem>();
    }

    protected override void OnUnassociatedFromECS()
    {

    }

    protected override void OnEntityUpdate()
    {
        // In a world without SimulationChunkSystem the field stays null, so the sprite stays
        // white.
        if(_simChunkSystem != null && !_simChunkSystem.IsEntityActive(entity))
            GetComponent<SpriteRenderer>().color = Color.grey;
        else
            GetComponent<SpriteRenderer>().color = Color.white;
    }
}
