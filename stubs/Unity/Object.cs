// Stand-in for Unity's engine core (UnityEngine.Object, GameObject, Component, Transform, Behaviour,
// MonoBehaviour, ScriptableObject, Coroutine, AsyncOperation) and its player loop: Unity's null for
// destroyed objects, the GameObject hierarchy, Instantiate cloning, Awake/Start/Update/OnDestroy by
// reflection, coroutines. Only what the scripts and the host use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        internal bool _destroyed;
        string _name;
        public virtual string name { get => _name; set => _name = value; }

        static bool Alive(Object o) => (object)o != null && !o._destroyed;
        public static bool operator ==(Object a, Object b) => (object)a == null ? !Alive(b) : (object)b == null ? !Alive(a) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);
        public override bool Equals(object o) => o is Object x ? this == x : o == null && !Alive(this);
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

        public static void Destroy(Object obj)
        {
            if (Alive(obj))
                PlayerLoop._pendingDestroy.Add(obj);
        }

        public static void DestroyImmediate(Object obj) => PlayerLoop.DestroyNow(obj);

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        // Clones the whole hierarchy (or a plain copy of a non-scene object); references inside the
        // clone point at the clone, references outside it stay; Awake runs after the copy.
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var root = original is Component oc ? oc.gameObject : original as GameObject;
            if (root == null)
            {
                var copy = (Object)RuntimeHelpers.GetUninitializedObject(original.GetType());
                var m = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                CopyFields(original, copy, m);
                copy.name = original.name + "(Clone)";
                return (T)copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            var clone = CloneTree(root, parent, map, pairs);
            clone.name = root.name + "(Clone)";
            foreach (var (from, to) in pairs)
                CopyFields(from, to, map);
            foreach (var (_, to) in pairs)
                if (to is MonoBehaviour b)
                    PlayerLoop.TryAwake(b);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject g, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var c = new GameObject(g.name) { _activeSelf = g._activeSelf };
            map[g] = c;
            map[g.transform] = c.transform;
            c.transform.localPosition = g.transform.localPosition;
            c.transform.eulerAngles = g.transform.eulerAngles;
            c.transform.SetParent(parent);
            foreach (var comp in g._components)
            {
                if (comp is Transform)
                    continue;
                var n = (Component)RuntimeHelpers.GetUninitializedObject(comp.GetType());
                n._gameObject = c;
                if (comp is Behaviour b)
                    ((Behaviour)n).enabled = b.enabled;
                c._components.Add(n);
                if (n is MonoBehaviour mb)
                    PlayerLoop._behaviours.Add(mb);
                map[comp] = n;
                pairs.Add((comp, n));
            }
            foreach (var child in g.transform._children.ToArray())
                CloneTree(child.gameObject, c.transform, map, pairs);
            return c;
        }

        static readonly HashSet<Type> _engineTypes = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };

        /// <summary>
        /// Copies every instance field declared below the engine types, private and non-serialized
        /// ones included, and runs no constructor or field initializer on the copy. Unity's
        /// Instantiate copies only serialized fields, and any other field keeps its initializer
        /// value.
        /// </summary>
        static void CopyFields(object from, object to, Dictionary<object, object> map, int depth = 0)
        {
            for (var t = from.GetType(); t != null && !_engineTypes.Contains(t); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(to, Remap(f.GetValue(from), map, depth));
        }

        // As Unity's serializer: arrays, lists and [Serializable] data of the game are copied deeply.
        static object Remap(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null)
                return null;
            if (v is Object o)
                return map.TryGetValue(o, out var c) ? c : v;
            // A listener on a method of an object inside the clone calls the clone's, as Unity's persistent listeners do.
            if (v is Delegate d && d.Target is Object target && map.TryGetValue(target, out var dt))
                return Delegate.CreateDelegate(d.GetType(), dt, d.Method);
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is Delegate || depth > 10)
                return v;
            if (v is Array a && a.Rank == 1)
            {
                var n = (Array)a.Clone();
                for (int i = 0; i < n.Length; i++)
                    n.SetValue(Remap(a.GetValue(i), map, depth + 1), i);
                return n;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var n = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v)
                    n.Add(Remap(e, map, depth + 1));
                return n;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly)
            {
                var n = RuntimeHelpers.GetUninitializedObject(t);
                CopyFields(v, n, map, depth + 1);
                return n;
            }
            // Any other reference, such as a Dictionary or a class without [Serializable], is
            // shared with the original rather than copied. Unity does not serialize such fields,
            // so its clone gets the field's initializer value instead.
            return v;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal bool _asset;
        public Transform transform { get; }

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = new Transform { _gameObject = this };
            _components.Add(transform);
            PlayerLoop._objects.Add(this);
        }

        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && (transform._parent == null ? !_asset : transform._parent.gameObject.activeInHierarchy);
        internal bool isAsset => transform._parent == null ? _asset : transform._parent.gameObject.isAsset;

        /// <summary>
        /// Neither deactivating nor activating calls OnDisable or OnEnable, which Unity calls.
        /// Activating only awakes behaviours in the tree that have not yet run Awake.
        /// </summary>
        public void SetActive(bool value)
        {
            if (_activeSelf == value)
                return;
            _activeSelf = value;
            if (value)
                PlayerLoop.AwakeTree(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type0) == null)
                    AddComponent(r.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            c._gameObject = this;
            _components.Add(c);
            if (c is MonoBehaviour b)
            {
                PlayerLoop._behaviours.Add(b);
                PlayerLoop.TryAwake(b);
            }
            return c;
        }

        public Component GetComponent(Type type) => _components.Find(type.IsInstanceOfType);
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public T[] GetComponents<T>() => Collect<T>(false, false, true);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Collect<T>(true, false, includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => First(Collect<T>(false, true, includeInactive));

        static T First<T>(T[] a) => a.Length > 0 ? a[0] : default;

        T[] Collect<T>(bool children, bool parents, bool includeInactive)
        {
            var list = new List<T>();
            var stack = new List<GameObject> { this };
            while (stack.Count > 0)
            {
                var g = stack[0];
                stack.RemoveAt(0);
                if (includeInactive || g.activeInHierarchy)
                    foreach (var c in g._components)
                        if (c is T t)
                            list.Add(t);
                if (children)
                    foreach (var ch in g.transform._children)
                        stack.Add(ch.gameObject);
                if (parents && g.transform._parent != null)
                    stack.Add(g.transform._parent.gameObject);
            }
            return list.ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject _gameObject;
        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject.transform;
        public override string name { get => _gameObject.name; set => _gameObject.name = value; }
        public Component GetComponent(Type type) => _gameObject.GetComponent(type);
        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => _gameObject.GetComponentInParent<T>(includeInactive);
    }

    // World position is the plain sum of the local positions up the hierarchy.
    public class Transform : Component
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        Vector3 _euler;
        public Vector3 localPosition;

        public Transform parent { get => _parent; set => SetParent(value); }

        public void SetParent(Transform p)
        {
            _parent?._children.Remove(this);
            _parent = p;
            p?._children.Add(this);
        }

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.position + localPosition;
            set => localPosition = _parent == null ? value : value - _parent.position;
        }

        public Vector3 eulerAngles
        {
            get => _euler;
            set => _euler = new Vector3(Wrap(value.x), Wrap(value.y), Wrap(value.z));
        }

        static float Wrap(float a) => (a % 360 + 360) % 360;
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field here: changing it calls no OnEnable or OnDisable, unlike Unity's enabled
        /// property. Runs and CloneTree read it directly.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken, _started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }
            var c = new Coroutine { _owner = this };
            c._stack.Push(routine);
            PlayerLoop._coroutines.Add(c);
            PlayerLoop.Step(c);
            return c;
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Calls neither Awake nor OnEnable on the new instance, unlike Unity's CreateInstance,
        /// because only MonoBehaviours pass through TryAwake.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour _owner;
        internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal object _wait;
        internal bool _done;
        internal int _yieldTick;
    }

    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
    }

    // The player loop's registries and steps; EngineHost drives them.
    internal static class PlayerLoop
    {
        internal static readonly List<GameObject> _objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        internal static readonly List<Object> _pendingDestroy = new List<Object>();
        static readonly List<MonoBehaviour> _deferredAwake = new List<MonoBehaviour>();
        static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        static int _building, _tick;

        // Builds a scene: Awake waits until the whole scene is built, as when Unity loads a scene.
        internal static void Build(Action builder)
        {
            _building++;
            try { builder(); }
            finally { _building--; }
            if (_building > 0)
                return;
            var q = _deferredAwake.ToArray();
            _deferredAwake.Clear();
            foreach (var b in q)
                TryAwake(b);
        }

        internal static void TryAwake(MonoBehaviour b)
        {
            if (_building > 0)
                _deferredAwake.Add(b);
            else if (!b._awoken && !b._destroyed && b.gameObject.activeInHierarchy)
            {
                b._awoken = true;
                Call(b, "Awake");
            }
        }

        internal static void AwakeTree(GameObject g)
        {
            foreach (var c in g._components.ToArray())
                if (c is MonoBehaviour b)
                    TryAwake(b);
            foreach (var ch in g.transform._children.ToArray())
                AwakeTree(ch.gameObject);
        }

        static bool Runs(MonoBehaviour b) => !b._destroyed && b._awoken && b.enabled && b.gameObject.activeInHierarchy;

        /// <summary>
        /// A frame runs only Start, Update, coroutine steps and deferred destroys. FixedUpdate,
        /// LateUpdate and Unity's other messages are never called.
        /// </summary>
        internal static void Frame()
        {
            _tick++;
            _behaviours.RemoveAll(b => b._destroyed);
            var list = _behaviours.ToArray();
            foreach (var b in list)
                if (Runs(b) && !b._started)
                {
                    b._started = true;
                    Call(b, "Start");
                }
            foreach (var b in list)
                if (Runs(b) && b._started)
                    Call(b, "Update");
            foreach (var c in _coroutines.ToArray())
                if (c._done || !c._owner || !c._owner.gameObject.activeInHierarchy || c._yieldTick != _tick && Step(c))
                    _coroutines.Remove(c);
            while (_pendingDestroy.Count > 0)
            {
                var o = _pendingDestroy[0];
                _pendingDestroy.RemoveAt(0);
                DestroyNow(o);
            }
        }

        // Runs a coroutine until it yields something to wait on; true once it has finished. A plain
        // yield waits for the next frame's coroutine step.
        internal static bool Step(Coroutine c)
        {
            while (true)
            {
                if (c._wait is AsyncOperation op && !op.isDone || c._wait is Coroutine w && !w._done)
                    return false;
                c._wait = null;
                var top = c._stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c._stack.Clear();
                    return c._done = true;
                }
                if (!more)
                {
                    c._stack.Pop();
                    if (c._stack.Count == 0)
                        return c._done = true;
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator e2)
                    c._stack.Push(e2);
                else if (y is AsyncOperation || y is Coroutine)
                    c._wait = y;
                else
                {
                    // Every other yielded value, a time-based wait included, resumes at the next
                    // frame's coroutine step. Unity would honour such a wait.
                    c._yieldTick = _tick;
                    return false;
                }
            }
        }

        internal static void Call(MonoBehaviour b, string name)
        {
            var key = (b.GetType(), name);
            if (!_methods.TryGetValue(key, out var m))
            {
                for (var t = b.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                _methods[key] = m;
            }
            if (m == null)
                return;
            try
            {
                // Any message whose method returns an IEnumerator is started as a coroutine, Awake
                // and Update included. Unity accepts a coroutine for Start but reports an error
                // for Awake and Update.
                if (m.Invoke(b, null) is IEnumerator e)
                    b.StartCoroutine(e);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o is null || o._destroyed)
                return;
            if (o is GameObject g)
            {
                foreach (var c in g._components.ToArray())
                    if (!(c is Transform))
                        DestroyNow(c);
                foreach (var ch in g.transform._children.ToArray())
                    DestroyNow(ch.gameObject);
                g.transform._parent?._children.Remove(g.transform);
                g.transform._destroyed = true;
                _objects.Remove(g);
            }
            else if (o is Component c)
            {
                if (c is Transform)
                    return;
                if (c is MonoBehaviour b && b._awoken)
                    Call(b, "OnDestroy");
                c.gameObject._components.Remove(c);
            }
            o._destroyed = true;
        }

        internal static void Clear()
        {
            _objects.Clear();
            _behaviours.Clear();
            _coroutines.Clear();
            _pendingDestroy.Clear();
            _deferredAwake.Clear();
        }

        internal static void DestroyAll(bool assetsToo)
        {
            foreach (var g in _objects.ToArray())
                if (g.transform._parent == null && (assetsToo || !g.isAsset))
                    DestroyNow(g);
        }
    }
}
