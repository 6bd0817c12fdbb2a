/*
 * Specializes DetTestApplySystem for ElementalComp<TemperatureElement>, passing true to the base
 * constructor.
 */
using GGEvent;
using GGHero;
using GGMap;
using GGUtil;
using Unity.Mathematics;
using UnityEngine;

namespace DeterminismTest
{
    public class DetTestApplyTemperatureSystem : DetTestApplySystem<ElementalComp<TemperatureElement>>
    {
        public DetTestApplyTemperatureSystem() : base(true)
        {
        }
    }
}
