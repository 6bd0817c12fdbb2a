/*
 * Each frame, overwrites compAmount on a random subset of the entities that have component T. For
 * each entity, a generator seeded from the frame, systemId and the entity's index draws a number
 * from 0 to 49. Only when that number equals index % 50 is a new amount drawn from [min, max), so
 * about one entity in fifty changes per frame.
 */
using GGECS;
using GGECS.Systems;
using GGUtil.Misc;
using Unity.Mathematics;

namespace DeterminismTest
{
    public class DetTestApplySystem<T> : JobComponentSystem where T : struct, IAmountComp
    {
        private DefaultEntityQuery _query;
        private float _min;
        private float _max;
      
        public DetTestApplySystem(bool allowNegatives)
        {
            // Gives a range of [-50, 50) when negatives are allowed, otherwise [0, 50).
            _min = allowNegatives ? -50 : 0f;
            _max = 50f;
        }
        
        protected override void OnCreate()
        {
            // Read-write access is required because the job writes element.compAmount.
            _query = CreateDefaultEntityQuery(new[]
            {
                CompType.ReadWrite<T>()
            });
        }

        protected override Unity.Jobs.JobHandle OnUpdate(Unity.Jobs.JobHandle handle)
        {
            var setJob = new SetJob()
            {
                gameFrame = TimeUtil.gameFrame,
                systemId = systemId,
                min = _min,
                max = _max
            };
            
            handle = ForEachScheduler.Schedule1<SetJob, T>(
                ref setJob,
                _query,
                handle);

            return handle;
        }
        
        [Unity.Burst.BurstCompile]
        private struct SetJob : IJobForEach1<T>
        {
            public long gameFrame;
            public int systemId;
            public float min;
            public float max;
            
            public void Execute(ECSEntity entity, int index, ref T element)
            {
                var r = GGUtil.Math.MathUtil.GetRandom(GGUtil.Math.MathUtil.GetRandomSeed(gameFrame), systemId, index);

                var when = r.NextInt(0, 50);

                if (index % 50 != when)
                {
                    return;
                }
                // Written in place through the ref parameter.
                element.compAmount = r.NextFloat(min, max);
            }
        }
    }
}
