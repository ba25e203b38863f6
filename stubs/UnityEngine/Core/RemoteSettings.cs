// Stand-in for UnityEngine's RemoteSettings (headless engine for this project): values set by the host.
using System;

namespace UnityEngine
{
    public static class RemoteSettings
    {
        public static event Action Updated;

        public static bool GetBool(string key, bool defaultValue) => EngineHost.RemoteValues.TryGetValue(key, out bool v) ? v : defaultValue;

        internal static void Raise() => Updated?.Invoke();
    }
}
