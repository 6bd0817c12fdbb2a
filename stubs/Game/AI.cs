// Stand-in for the maker's AI framework (GGAI, GGAI.Unity): AI state components, the systems told
// when entities enter and exit states, and the jobs run over those enters and exits. AIStates hands
// an entity's enter or exit to each IAIEnterExitStateSystem of a world: entering adds the state
// object's component and then tells the systems; exiting tells them the stored state, then removes it.
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Jobs;
using UnityEngine;
using GGECS;

namespace GGAI
{
    public interface IAIStateComp { }

    [AttributeUsage(AttributeTargets.Struct)]
    public class NotBurstedAttribute : Attribute { }

    public struct StateEnters
    {
        internal EntityManager entityManager;
        internal List<(ECSEntity entity, Type type)> entries;
    }

    public struct StateExits
    {
        internal List<(ECSEntity entity, object state)> entries;
    }

    public interface IAIEnterExitStateSystem
    {
        bool completeAllEnterExitDependencies { get; }
        void BuildCachedEnterExitJobDatas(StateEnters enters, StateExits exits);
        JobHandle OnEntered(StateEnters enters, JobHandle handle);
        JobHandle OnExited(StateExits exits, JobHandle handle);
    }

    public interface IJobForStateEnters<T> where T : struct, IAIStateComp
    {
        void Execute(ECSEntity entity, ref T state, int index);
    }

    public interface IJobForStateExits<T> where T : struct, IAIStateComp
    {
        void Execute(ECSEntity entity, T state, int index);
    }

    // Runs the job, in batch order, over each entered or exited entity whose state is of type T.
    public static class StateEnterExitsJobScheduler
    {
        public static JobHandle Run<TJob, T>(TJob job, StateEnters enters) where TJob : struct, IJobForStateEnters<T> where T : struct, IAIStateComp
        {
            int index = 0;
            foreach (var (entity, type) in enters.entries)
            {
                if (type != typeof(T) || !enters.entityManager.HasComponent<T>(entity))
                    continue;
                var state = enters.entityManager.GetComponent<T>(entity);
                job.Execute(entity, ref state, index++);
                enters.entityManager.SetComponent(entity, state);
            }
            return default;
        }

        public static JobHandle Run<TJob, T>(TJob job, StateExits exits) where TJob : struct, IJobForStateExits<T> where T : struct, IAIStateComp
        {
            int index = 0;
            foreach (var (entity, state) in exits.entries)
                if (state is T s)
                    job.Execute(entity, s, index++);
            return default;
        }
    }

    public static class AIStates
    {
        public static void Enter<T>(ECSWorld world, ECSEntity entity, Unity.AIStateCompObject<T> stateObject) where T : struct, IAIStateComp
        {
            world.entityManager.AddComponent(entity, stateObject.CreateComponent());
            var enters = new StateEnters { entityManager = world.entityManager, entries = new List<(ECSEntity, Type)> { (entity, typeof(T)) } };
            Tell(world, enters, new StateExits { entries = new List<(ECSEntity, object)>() }, true);
        }

        public static void Exit<T>(ECSWorld world, ECSEntity entity) where T : struct, IAIStateComp
        {
            if (!world.entityManager.TryGetComponent<T>(entity, out var state))
                return;
            var exits = new StateExits { entries = new List<(ECSEntity, object)> { (entity, state) } };
            Tell(world, new StateEnters { entityManager = world.entityManager, entries = new List<(ECSEntity, Type)>() }, exits, false);
            world.entityManager.RemoveComponent<T>(entity);
        }

        static void Tell(ECSWorld world, StateEnters enters, StateExits exits, bool entered)
        {
            foreach (var system in world.systems.OfType<IAIEnterExitStateSystem>())
            {
                system.BuildCachedEnterExitJobDatas(enters, exits);
                var handle = entered ? system.OnEntered(enters, default) : system.OnExited(exits, default);
                if (system.completeAllEnterExitDependencies)
                    handle.Complete();
            }
        }
    }
}

namespace GGAI.Unity
{
    // An AI state set up on a GameObject; GetComponent gives the component an entity holds while in it.
    public abstract class AIStateCompObject<T> : MonoBehaviour where T : struct, IAIStateComp
    {
        protected abstract T GetComponent();

        internal T CreateComponent() => GetComponent();
    }
}
