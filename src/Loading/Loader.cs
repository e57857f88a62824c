using Assets.Scripts.GUI;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Loading
{
    /// <summary>
    /// Goes to NextLevelName through the loading scene: the loading scene fades in, the level is
    /// loaded (OnLoadReady, then OnLoadDone), the loading scene fades out and the level opens.
    /// </summary>
    public static class Loader
    {
        public delegate void LoadHandler(string levelName, float progress, bool complete);

        public static event LoadHandler OnLoadReady;
        public static event LoadHandler OnLoadDone;

        public static string NextLevelName { get; set; }

        public static string LoadingLevelName { get { return "loading"; } }

        /// <summary>The fader of the current scene; it registers itself.</summary>
        public static CircleFader CircleFader { get; set; }

        private static LoaderRunner _runner;

        /// <summary>
        /// fadeOut: fade the current scene out first. The menus pass false, as they have faded out
        /// already.
        /// </summary>
        public static void GoToLoading(bool fadeOut = true)
        {
            if (!_runner)
            {
                GameObject go = new GameObject("Loader");
                Object.DontDestroyOnLoad(go);
                _runner = go.AddComponent<LoaderRunner>();
            }
            _runner.StopAllCoroutines();
            _runner.StartCoroutine(Load(fadeOut));
        }

        private static IEnumerator Load(bool fadeOut)
        {
            if (fadeOut && CircleFader)
                yield return GUIHelper.DoCircleFade(false, 0.35f, 0f);
            SceneManager.LoadScene(LoadingLevelName);
            // The scene is built at the end of this frame and its fade in starts on the next.
            yield return null;
            yield return null;
            while (CircleFader.IsActive)
                yield return null;
            string level = NextLevelName;
            if (OnLoadReady != null)
                OnLoadReady(level, 0.9f, false);
            yield return null;
            if (OnLoadDone != null)
                OnLoadDone(level, 1f, true);
            yield return null;
            while (CircleFader.IsActive)
                yield return null;
            SceneManager.LoadScene(level);
        }

        private class LoaderRunner : MonoBehaviour
        {
        }
    }
}
