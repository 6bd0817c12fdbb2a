/*
 * Logs AI state enters and exits: for each entity entering or leaving a state that carries
 * DebugLogState, a job prints ENTER or EXIT with the game time and the state's output text.
 */
using GGAI;
using GGECS;
using GGUtil;
using Unity.Jobs;
using UnityEngine;

public class AIDebugLogSystem : GGECS.Systems.ComponentSystem, IAIEnterExitStateSystem
{
    public bool completeAllEnterExitDependencies => true;

    protected override void OnUpdate()
    {
    }

    public void BuildCachedEnterExitJobDatas(StateEnters enters, StateExits exits)
    {
    }

    public JobHandle OnEntered(StateEnters enters, JobHandle handle)
    {
        // Time.time is read once here on the main thread and copied into the job, so every entry
        // in one batch logs the same time, formatted to two decimals (12.3456 prints 12.35).
        return StateEnterExitsJobScheduler.Run<LogEnterJob, DebugLogState>(new LogEnterJob { time = Time.time }, enters);
    }

    public JobHandle OnExited(StateExits exits, JobHandle handle)
    {
        return StateEnterExitsJobScheduler.Run<LogExitJob, DebugLogState>(new LogExitJob { time = Time.time }, exits);
    }

    [NotBursted]
    private struct LogEnterJob : IJobForStateEnters<DebugLogState>
    {
        public float time;

        public void Execute(ECSEntity entity, ref DebugLogState state, int index)
        {
            Debug.Log($"ENTER: {time:F2} - {state.output}");
        }
    }

    [NotBursted]
    private struct LogExitJob : IJobForStateExits<DebugLogState>
    {
        public float time;

        public void Execute(ECSEntity entity, DebugLogState state, int index)
        {
            Debug.Log($"EXIT: {time:F2} - {state.output}");
        }
    }
}
