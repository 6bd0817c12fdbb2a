// Stand-in for the UnityPooler package: IGameObjectPoolable's four callbacks and a small pool that
// instantiates its prefab and tells every poolable in the object and its children.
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

        public GameObjectPool(GameObject prefab) { _prefab = prefab; }

        public GameObject Get()
        {
            var go = Object.Instantiate(_prefab);
            Tell(go, p => p.OnObjectCreated());
            Tell(go, p => p.OnObjectGrabbed());
            return go;
        }

        static void Tell(GameObject go, System.Action<IGameObjectPoolable> call)
        {
            foreach (var p in go.GetComponentsInChildren<IGameObjectPoolable>(true))
                call(p);
        }
    }
}
