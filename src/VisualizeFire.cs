/*
 * Drives a particle system's emission from the ECS entity of the parent ECSGameObject. While that
 * entity has both an IsOnFireComp and a temperature ElementalComp, emission is on at a rate chosen
 * from emissionRates by temperature level. Otherwise emission is off.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class VisualizeFire : MonoBehaviour
{
    GGECS.Unity.ECSGameObject _ecsGameObject;
    ParticleSystem _system;

    /// <summary>
    /// Rate for each temperature level index; it needs at least one entry, because an empty array
    /// makes the lookup throw.
    /// </summary>
    public int[] emissionRates;

    void Awake()
    {
        _ecsGameObject = GetComponentInParent<GGECS.Unity.ECSGameObject>();
        _system = GetComponent<ParticleSystem>();
    }

    // Update is called once per frame
    void Update()
    {
        if (_ecsGameObject.associatedWithEcs) {
            IsOnFireComp isOnFireComp;
            ElementalComp<TemperatureElement> temperatureComp;
            if (_ecsGameObject.world.entityManager.TryGetComponent<IsOnFireComp>(
                    _ecsGameObject.entity, out isOnFireComp)
                && _ecsGameObject.world.entityManager.TryGetComponent<ElementalComp<TemperatureElement>>(
                    _ecsGameObject.entity, out temperatureComp)) {
                // The emission module is a view onto the particle system, so setting its
                // properties applies to the system directly.
                var emission = _system.emission;
                emission.enabled = true;
                var emissionRate = emissionRates[
                    Mathf.Clamp(ElementsUtil.GetLevelIndex(temperatureComp), 0, emissionRates.Length - 1)];
                emission.rateOverTime = emissionRate;
            }
            else {
                var emission = _system.emission;
                emission.enabled = false;
            }
        }
        else {
            var emission = _system.emission;
            emission.enabled = false;
        }
    }
}
