// Stand-in for UnityEngine's Application (headless engine for this project).
namespace UnityEngine
{
    public static class Application
    {
        public static bool isEditor => false;
        public static void OpenURL(string url) => Debug.Log("[OpenURL] " + url);
    }
}
