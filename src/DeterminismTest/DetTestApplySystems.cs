/*
 * Three concrete DetTestApplySystem instances, for the water, oil and chaos liquid components.
 * Each passes false, so amounts are drawn only from [0, 50).
 */
using GGECS;
using GGECS.Systems;
using GGUtil.Misc;
using Unity.Mathematics;

namespace DeterminismTest
{
    public class DetTestApplyWaterSystem : DetTestApplySystem<LiquidComp<WaterLiquid>>
    {
        public DetTestApplyWaterSystem() : base(false)
        {
          
        }
    }
    
    public class DetTestApplyOilSystem : DetTestApplySystem<LiquidComp<OilLiquid>>
    {
        public DetTestApplyOilSystem() : base(false)
        {
          
        }
    }
    
    public class DetTestApplyChaosSystem : DetTestApplySystem<LiquidComp<ChaosLiquid>>
    {
        public DetTestApplyChaosSystem() : base(false)
        {
          
        }
    }
}
