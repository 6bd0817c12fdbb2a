// Stand-in for Unity's UnityEngine.SceneManagement: scenes are builders the host registers
// (EngineHost.RegisterScene). A load runs at the start of the next frame; a single load first destroys
// every live GameObject (OnDestroy runs), an additive one keeps them.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        internal static readonly List<(Scene scene, Action builder)> _scenes = new List<(Scene, Action)>();
        static readonly List<(int index, LoadSceneMode mode, AsyncOperation op)> _pending = new List<(int, LoadSceneMode, AsyncOperation)>();
        /// <summary>
        /// Until a load has run, the active scene here has build index -1. In Unity, some scene is
        /// always active during play.
        /// </summary>
        static Scene _active = new Scene { buildIndex = -1 };

        public static Scene GetActiveScene() => _active;

        public static void LoadScene(int sceneBuildIndex) => Queue(s => s.buildIndex == sceneBuildIndex && sceneBuildIndex >= 0, sceneBuildIndex, LoadSceneMode.Single);

        internal static AsyncOperation Queue(Predicate<Scene> match, object key, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            int i = _scenes.FindIndex(e => match(e.scene));
            if (i < 0)
            {
                Debug.LogError($"Scene '{key}' couldn't be loaded because it has not been added to the build settings");
                op.isDone = true;
            }
            else
                _pending.Add((i, mode, op));
            return op;
        }

        internal static void LoadPending()
        {
            var loads = _pending.ToArray();
            _pending.Clear();
            foreach (var (index, mode, op) in loads)
            {
                if (mode == LoadSceneMode.Single)
                {
                    PlayerLoop.DestroyAll(false);
                    _active = _scenes[index].scene;
                }
                PlayerLoop.Build(_scenes[index].builder);
                op.isDone = true;
            }
        }

        internal static void Clear()
        {
            _scenes.Clear();
            _pending.Clear();
            _active = new Scene { buildIndex = -1 };
        }
    }
}
