/*
 * Handles melee requests in the determinism test and counts down melee cooldowns. Outside
 * prediction, each DetTestMeleeTrigger runs HandleMeleeJob for its entity. That job passes the
 * entity's MeleeComp, the impact buffer, the tutorial flags helper, the test settings, the
 * component collection and the EvDidMelee event buffer to MeleeUtil.HandleMelee. Whether or not
 * that job runs, a cooldown job is then scheduled over every entity in the MeleeComp query. It is
 * chained after the melee job, so the two never run at the same time.
 */
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using GGECS;
using GGUtil.ComponentCollection;
using GGECS.Systems;
using GGECS.Triggers;
using Inventory.Unity;

/// <summary>
/// Sent to request one melee attack; it carries nothing, the attacker's MeleeComp holds the rest.
/// </summary>
public struct DetTestMeleeTrigger : IECSTrigger
{
}

// ReSharper disable once CheckNamespace
namespace DeterminismTest
{
    public class DetTestMeleeTriggerSystem : JobTriggerSystem<DetTestMeleeTrigger>
    {
        /// <summary>
        /// Covers every entity with a writable MeleeComp; the cooldown job iterates it.
        /// </summary>
        private PredictableEntityQuery _query;
        protected override void OnCreateTriggerSystem()
        {
            UsesBuffer<ImpactBuffer>();
            UsesHelper<FactionsHelper>();
            UsesHelper<TutorialFlagsHelper>();
            //uses test settings and not game settings
            UsesExternalData<TestSettingsData>(true);
            // Lists the components MeleeUtil can reach through the component collection; only
            // MeleeComp is writable.
            UsesComponentCollection(CompType.ReadWrite<MeleeComp>(), CompType.ReadOnly<AimComp>(), CompType.ReadOnly<PositionComp>(), CompType.ReadOnly<IsGhostComp>());
            _query = new PredictableEntityQuery(this, CompType.ReadWrite<MeleeComp>());
        }

        protected override JobHandle OnHandleTriggers(TriggerList<DetTestMeleeTrigger> triggerList, JobHandle handle)
        {
            // Melee is resolved only outside prediction, but the cooldown below still advances
            // while predicting.
            if(!NetUtil.isPredicting)
            {
                var meleeJob = new HandleMeleeJob()
                {
                    impactBuffer = GetBuffer<ImpactBuffer>(),
                    tutorialFlagsHelper = GetHelper<TutorialFlagsHelper>(),
                    testSettingsData = GetExternalData<TestSettingsData>(true),
                    componentCollection = GetComponentCollection(),
                    evDidMeleeBuffer = EventUtil.GetEventBuffer<EvDidMelee>(this),
                    gameFrame =  TimeUtil.gameFrame
                };
                // Runs once per trigger, handing the job that entity's MeleeComp by reference plus
                // its AimComp and PositionComp.
                handle = TriggerJobScheduler.Schedule1<HandleMeleeJob, DetTestMeleeTrigger, MeleeComp, AimComp, PositionComp>(ref meleeJob, triggerList, handle);
            }
            
            var cooldownJob = new CountdownMeleeCooldownJob()
            {
                framesPassed = TimeUtil.framesPassed
            };
            // Scheduled on the handle returned by the melee job, so cooldowns tick only after any
            // melee this frame has updated MeleeComp.
            handle = ForEachScheduler.Schedule1<CountdownMeleeCooldownJob, MeleeComp>(ref cooldownJob, _query.GetQuery(), handle);
            return handle;
        }

        [BurstCompile]
        private struct CountdownMeleeCooldownJob : IJobForEach1<MeleeComp>
        {
            /// <summary>
            /// Frames elapsed since the last update, so a step that spans several frames counts all
            /// of them.
            /// </summary>
            public int framesPassed;
            
            public void Execute(ECSEntity entity, int index, ref MeleeComp meleeComp)
            {
                // Finished timers are skipped, so they are never decremented again.
                if (meleeComp.meleeCooldownFramesRemaining.isTimerFinished)
                    return;

                meleeComp.meleeCooldownFramesRemaining.DecrementTimer(framesPassed);
            }
        }
        
        
        [BurstCompile]
        private struct HandleMeleeJob : ITriggerJob1<DetTestMeleeTrigger, MeleeComp, AimComp, PositionComp>
        {
            //required
            public ImpactBuffer impactBuffer;
            //Needed if we want to change tutorial flags from dealing damage
            public TutorialFlagsHelper tutorialFlagsHelper;
            [ReadOnly] public TestSettingsData testSettingsData;  
            public UnsafeComponentCollection componentCollection;  
            
            public EventCommandBuffer<EvDidMelee> evDidMeleeBuffer;
            /// <summary>
            /// Frame number passed through to MeleeUtil.HandleMelee.
            /// </summary>
            public long gameFrame;
            
            public void Execute(ECSEntity entity, int index, DetTestMeleeTrigger trigger, ref MeleeComp meleeComp, AimComp aimComp,
                PositionComp positionComp)
            {
                //handle melee regardless of reload state
                MeleeUtil.HandleMelee(
                    entity,
                    false,
                    impactBuffer,
                    tutorialFlagsHelper, //flags
                    testSettingsData,
                    componentCollection,
                    evDidMeleeBuffer,
                    ref meleeComp,
                    gameFrame,
                    index
                );
            }
        }
    }
}
