// Stand-in for the maker's entity descriptions (GGECS and GGECS.Unity): a description is the set
// of component values an entity is created with, read from the ECS component behaviours on a
// prefab; plus the behaviours that tie GameObjects to entities.
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Collections;
using Unity.Jobs;
using UnityEngine;
using GGECS.Unity;

namespace GGECS
{
    public struct UnsafeCreateEntityDesc
    {
        internal Dictionary<Type, object> components;

        public static UnsafeCreateEntityDesc CreateCopy(UnsafeCreateEntityDesc source, Allocator allocator)
        {
            return new UnsafeCreateEntityDesc { components = new Dictionary<Type, object>(source.components) };
        }

        public bool TryGetComponentData<T>(ref T value) where T : struct
        {
            if (!components.TryGetValue(typeof(T), out var boxed))
                return false;
            value = (T)boxed;
            return true;
        }

        public T GetComponentData<T>() where T : struct => components.TryGetValue(typeof(T), out var boxed) ? (T)boxed : default;
        public void SetComponentData<T>(T value) where T : struct => components[typeof(T)] = value;
        public bool HasInArchetype<T>() => components.ContainsKey(typeof(T));

        public void AddToArchetype<T>() where T : struct
        {
            if (!components.ContainsKey(typeof(T)))
                components[typeof(T)] = default(T);
        }

        public void Dispose() { components = null; }

        internal ECSEntity Create(EntityManager entityManager, ECSEntity entity)
        {
            entityManager.CreateReserved(entity, Array.Empty<Type>());
            foreach (var pair in components.OrderBy(p => TypeManager.GetIndex(p.Key)))
                entityManager.AddComponentBoxed(entity, pair.Key, pair.Value);
            return entity;
        }
    }

    public struct NativeCreateEntityDesc
    {
        public UnsafeCreateEntityDesc unsafeDesc;

        public bool isCreated => unsafeDesc.components != null;

        public T GetComponentData<T>() where T : struct => unsafeDesc.GetComponentData<T>();
        public bool HasInArchetype<T>() => unsafeDesc.HasInArchetype<T>();
        public void AddToArchetype<T>() where T : struct => unsafeDesc.AddToArchetype<T>();
        public void Dispose() => unsafeDesc.Dispose();
    }

    public struct NativeCreateWizGunEntityDesc
    {
        public NativeCreateEntityDesc ecsDesc;
        public GGPhys.NativeCreatePhysicsEntityDesc physDesc;

        public NativeCreateWizGunEntityDesc(ECSWorld world, GameObject prefab, Allocator allocator)
        {
            ecsDesc = prefab.GetComponent<ECSGameObject>().CreateEntityDesc(world, allocator);
            physDesc = new GGPhys.NativeCreatePhysicsEntityDesc(new GGPhys.PhysicsEntityDesc(), allocator);
        }

        public JobHandle Dispose(JobHandle handle)
        {
            ecsDesc.Dispose();
            return handle;
        }
    }
}

namespace GGECS.Unity
{
    /// <summary>
    /// An ECS component on a prefab; the entity made from the prefab gets its value.
    /// </summary>
    public abstract class ECSComponentBehaviourBase : MonoBehaviour
    {
        public abstract Type componentType { get; }
        public abstract object boxedValue { get; }
    }

    public class ECSComponentBehaviour<T> : ECSComponentBehaviourBase where T : struct
    {
        public T value;

        public override Type componentType => typeof(T);
        public override object boxedValue => value;
    }

    public class ECSGameObject : MonoBehaviour
    {
        public ECSWorld world { get; private set; }
        public ECSEntity entity { get; private set; }
        public bool associatedWithEcs => world != null && world.entityManager.Exists(entity);

        public NativeCreateEntityDesc CreateEntityDesc(ECSWorld world, Allocator allocator)
        {
            var components = new Dictionary<Type, object>();
            foreach (var comp in GetComponentsInChildren<ECSComponentBehaviourBase>(true))
                components[comp.componentType] = comp.boxedValue;
            return new NativeCreateEntityDesc { unsafeDesc = new UnsafeCreateEntityDesc { components = components } };
        }

        /// <summary>
        /// Ties this object to an entity and tells its entity behaviours.
        /// </summary>
        public void Associate(ECSWorld world, ECSEntity entity)
        {
            this.world = world;
            this.entity = entity;
            foreach (var behaviour in GetComponentsInChildren<ECSEntityBehaviour>())
                behaviour.Associate(this);
        }
    }

    public abstract class ECSEntityBehaviour : MonoBehaviour
    {
        private ECSGameObject _ecsGameObject;

        public ECSWorld world => _ecsGameObject.world;
        public ECSEntity entity => _ecsGameObject.entity;

        internal void Associate(ECSGameObject ecsGameObject)
        {
            _ecsGameObject = ecsGameObject;
            OnAssociatedWithECS();
        }

        protected abstract void OnAssociatedWithECS();
        protected abstract void OnUnassociatedFromECS();
        protected abstract void OnEntityUpdate();

        private void Update()
        {
            if (_ecsGameObject == null)
                return;
            if (_ecsGameObject.associatedWithEcs)
                OnEntityUpdate();
            else
            {
                OnUnassociatedFromECS();
                _ecsGameObject = null;
            }
        }
    }
}
