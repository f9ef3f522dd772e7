// Stand-in for UnityEngine.SceneManagement: scenes in build order, loaded by the engine's player loop.
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Only Single is defined here, while Unity's LoadSceneMode also has Additive.
    /// </summary>
    public enum LoadSceneMode { Single = 0 }

    public struct Scene
    {
        internal Scene(LoadedScene s) { name = s?.Name; buildIndex = s?.BuildIndex ?? -1; }
        public string name { get; }
        public int buildIndex { get; }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        internal static void ResetEvents() => sceneLoaded = null;
        internal static void RaiseLoaded(Scene s) => sceneLoaded?.Invoke(s, LoadSceneMode.Single);
        public static Scene GetActiveScene() => new Scene(Runtime.ActiveScene);
        static int IndexOf(string name)
        {
            int i = Runtime.Scenes.FindIndex(s => s.Name == name);
            // A name that is not in the build throws here, while Unity only logs an error and
            // loads nothing.
            if (i < 0) throw new System.ArgumentException($"Scene '{name}' is not in the build");
            return i;
        }
        /// <summary>The scene loads at the end of this frame.</summary>
        public static void LoadScene(int sceneBuildIndex) => Runtime.RequestLoad(sceneBuildIndex, null);
        public static void LoadScene(string sceneName) => LoadScene(IndexOf(sceneName));
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            var op = new AsyncOperation();
            Runtime.RequestLoad(sceneBuildIndex, op);
            return op;
        }
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(IndexOf(sceneName));
    }
}
