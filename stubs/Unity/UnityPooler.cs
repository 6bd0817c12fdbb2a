// Stand-in for the UnityPooler package: IGameObjectPoolable's four callbacks and a small pool that
// instantiates its prefab and calls them on every poolable in the object and its children.
using System.Collections.Generic;
using UnityEngine;

namespace UnityPooler
{
    public interface IGameObjectPoolable
    {
        void OnObjectCreated();
        void OnObjectReused();
        void OnObjectGrabbed();
        void OnObjectReleased();
    }

    public class GameObjectPool
    {
        readonly GameObject _prefab;
        readonly Stack<GameObject> _free = new Stack<GameObject>();

        public GameObjectPool(GameObject prefab) { _prefab = prefab; }

        public GameObject Get()
        {
            GameObject go;
            if (_free.Count > 0)
            {
                go = _free.Pop();
                go.SetActive(true);
                Tell(go, p => p.OnObjectReused());
            }
            else
            {
                go = Object.Instantiate(_prefab);
                Tell(go, p => p.OnObjectCreated());
            }
            Tell(go, p => p.OnObjectGrabbed());
            return go;
        }

        public void Release(GameObject go)
        {
            Tell(go, p => p.OnObjectReleased());
            go.SetActive(false);
            _free.Push(go);
        }

        static void Tell(GameObject go, System.Action<IGameObjectPoolable> call)
        {
            foreach (var p in go.GetComponentsInChildren<IGameObjectPoolable>(true))
                call(p);
        }
    }
}
