// Host-only members of the Unity engine stand-in: what Unity itself does around the scripts (register
// and load scenes, run frames, press keys, raise input actions, make prefab assets, reset). Nothing in
// the scripts calls these; the example host and the tests do.
using System;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        // buildIndex is the scene's index in the build settings (SceneManager.LoadScene); -1 for a
        // scene only Addressables loads (by name).
        public static void RegisterScene(string name, int buildIndex, Action builder)
            => SceneManager._scenes.Add((new Scene { name = name, buildIndex = buildIndex }, builder));

        // Loads a registered scene at once (single mode): Awake runs once the whole scene is built.
        public static void LoadScene(string name)
        {
            Application.isPlaying = true;
            SceneManager.Queue(s => s.name == name, name, LoadSceneMode.Single);
            SceneManager.LoadPending();
        }

        // Pending scene loads, the keys pressed for this frame, Start then Update of every active
        // behaviour in creation order, coroutines, deferred destroys; then time advances by 1/60 s.
        public static void RunFrame()
        {
            Application.isPlaying = true;
            SceneManager.LoadPending();
            (Input._down, Input._next) = (Input._next, Input._down);
            Input._next.Clear();
            PlayerLoop.Frame();
            Time._frame++;
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++)
                RunFrame();
        }

        public static bool RunUntil(Func<bool> done, int maxFrames)
        {
            for (int i = 0; i < maxFrames && !done(); i++)
                RunFrame();
            return done();
        }

        // The key reads as down (Input.GetKeyDown) during the next frame only.
        public static void PressKey(KeyCode key) => Input._next.Add(key);

        public static void PerformAction(InputAction action) => action.Perform();

        // A prefab asset: never awake or updated, kept across scene loads; Instantiate makes live copies.
        public static GameObject CreatePrefab(string name) => new GameObject(name) { _asset = true };

        public static void SetIsEditor(bool isEditor) => Application.isEditor = isEditor;

        public static void SetPersistentDataPath(string path) => Application.persistentDataPath = path;

        // The command line the player is started with, as CmdArgs reads it (else the process's own).
        public static void SetCommandLineArgs(params string[] args) => GGUtil.CmdArgs.args = args;

        // Destroys every object (OnDestroy runs) and clears scenes, time, input, the random seed and the command line.
        public static void Reset()
        {
            PlayerLoop.DestroyAll(true);
            PlayerLoop.Clear();
            SceneManager.Clear();
            Time._frame = 0;
            Input._down.Clear();
            Input._next.Clear();
            EventSystem.current = null;
            Random._rng = new System.Random(0);
            Application.isPlaying = false;
            Application.isEditor = false;
            Application.persistentDataPath = Application._defaultPath;
            GGUtil.CmdArgs.args = null;
        }
    }
}
