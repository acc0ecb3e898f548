// Stand-in for UnityEngine.SceneManagement (SceneManager, Scene), plain, for running the scripts outside Unity.
using System;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; }
        internal Scene(string name) { this.name = name; }
    }

    public static class SceneManager
    {
        public static event Action<Scene> sceneUnloaded;

        public static Scene GetActiveScene() => EngineHost.activeScene;

        // Loads at the end of the frame, after what is not DontDestroyOnLoad is destroyed.
        public static void LoadScene(string sceneName) => EngineHost.pendingScene = sceneName;

        internal static void RaiseUnloaded(Scene scene) => sceneUnloaded?.Invoke(scene);
        internal static void Clear() => sceneUnloaded = null;
    }
}
