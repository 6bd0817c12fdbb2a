// Stand-in for Unity's UnityEngine.AddressableAssets.Addressables: LoadSceneAsync loads a scene the host
// registered under that key (EngineHost.RegisterScene) at the start of the next frame; the returned
// operation is done once its builder has run.
using UnityEngine.SceneManagement;

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        public static AsyncOperation LoadSceneAsync(object key, LoadSceneMode loadMode = LoadSceneMode.Single, bool activateOnLoad = true, int priority = 100)
            => SceneManager.Queue(s => s.name == key.ToString(), key, loadMode);
    }
}
