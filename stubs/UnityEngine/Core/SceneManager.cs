// Stand-in for UnityEngine.SceneManagement (headless engine for this project): scenes the host builds in code.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = EngineHost.activeScene };

        // Loads at the start of the next frame.
        public static void LoadScene(string sceneName) => EngineHost.pendingScene = sceneName;
    }
}
