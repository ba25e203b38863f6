// Stand-in for UnityEngine's Debug (headless engine for this project): prints through EngineHost.Log.
namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => EngineHost.Log(message?.ToString() ?? "Null");
        public static void LogError(object message) => EngineHost.Log("[Error] " + message);
    }
}
