// Scene `fire`: VisualizeFire (rates 5 10 20 40) below GameObjects whose entities are on fire at several temperatures, not on fire, or not associated; then one fire goes out and one entity catches fire.
using System;
using System.Collections.Generic;
using GGECS;
using GGECS.Unity;
using UnityEngine;

public static class FireScene
{
    public const string Name = "fire";
    /// <summary>
    /// Cleared at the start of Run so that every Show lists only this run's fires, in the order
    /// they were added.
    /// </summary>
    static readonly List<VisualizeFire> Fires = new List<VisualizeFire>();

    public static void Run(string[] args)
    {
        Fires.Clear();
        WorldsScene.Load(typeof(CJTestWorld));
        var em = GameUniverse.mainWorld.world.entityManager;
        Add(em, "fire 10", 10, true);
        var thirty = Add(em, "fire 30", 30, true);
        Add(em, "fire 80", 80, true);
        Add(em, "fire 500", 500, true);
        Add(em, "fire -30", -30, true);
        var cold = Add(em, "no fire 60", 60, false);
        // On fire, but with no temperature component.
        Add(em, "fire, no temperature", null, true);
        // With no entity manager the object gets its fire visual but no entity, and Add returns
        // the default entity.
        Add(null, "not associated", null, false);
        Show("frame");
        em.RemoveComponent<IsOnFireComp>(thirty);
        em.AddComponent(cold, new IsOnFireComp());
        Show("'fire 30' put out, 'no fire 60' set on fire");
    }

    static ECSEntity Add(EntityManager em, string name, float? temperature, bool onFire)
    {
        var go = new GameObject(name);
        var ecs = go.AddComponent<ECSGameObject>();
        var fire = new GameObject("Fire");
        fire.transform.SetParent(go.transform);
        var visual = fire.AddComponent<VisualizeFire>();
        // The four rates the visual is given.
        visual.emissionRates = new[] { 5, 10, 20, 40 };
        Fires.Add(visual);
        if (em == null)
            return default;
        var entity = em.CreateEntity();
        if (temperature != null)
            em.AddComponent(entity, new ElementalComp<TemperatureElement> { compAmount = temperature.Value });
        if (onFire)
            em.AddComponent(entity, new IsOnFireComp());
        // Ties the GameObject to the entity in the main world.
        ecs.Associate(GameUniverse.mainWorld.world, entity);
        return entity;
    }

    static void Show(string what)
    {
        EngineHost.RunFrame();
        Console.WriteLine("-- " + what);
        foreach (var f in Fires)
        {
            // Reads the emission module of the ParticleSystem on the fire object.
            var emission = f.GetComponent<ParticleSystem>().emission;
            // The parent's name labels each fire.
            Console.WriteLine($"  {f.transform.parent.name}: " + (emission.enabled ? $"emission on, rate {emission.rateOverTime}" : "emission off"));
        }
    }
}
