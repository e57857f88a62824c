// Stand-in for UnityEngine.SceneManagement: LoadScene destroys every object not kept with
// DontDestroyOnLoad, runs the builder that the host registered under the scene's name (at the end of
// the frame, as the engine loads), then raises sceneLoaded.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get { return -1; } }
        public bool isLoaded { get { return !string.IsNullOrEmpty(name); } }
        public bool IsValid() { return isLoaded; }
    }

    public static class SceneManager
    {
        private static Scene _active;
        internal static float LoadedAt;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return _active; }

        public static void LoadScene(string sceneName) { Engine.PendingScene = sceneName; }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadScene(sceneName); }

        internal static void SetActive(string name) { _active = new Scene { name = name }; LoadedAt = Time.time; }

        internal static void RaiseLoaded(string name)
        {
            if (sceneLoaded == null) return;
            foreach (UnityAction<Scene, LoadSceneMode> handler in sceneLoaded.GetInvocationList())
            {
                try { handler(_active, LoadSceneMode.Single); }
                catch (System.Exception e) { Debug.LogException(e); }
            }
        }

        internal static void ResetState() { _active = default(Scene); sceneLoaded = null; }
    }
}
