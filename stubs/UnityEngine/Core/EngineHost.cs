// The host-facing entry of the headless engine stand-in (this project's own, not Unity API):
// layers, scenes, frames, input, launch intent extras and remote settings.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        public static Vector3 MousePosition;
        public static readonly Dictionary<string, string> IntentExtras = new Dictionary<string, string>();
        public static readonly Dictionary<string, bool> RemoteValues = new Dictionary<string, bool>();
        public static Action<string> Log = Console.WriteLine;
        public static event Action<string> SceneLoaded;

        internal static readonly List<string> layers = new List<string>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly List<(int button, bool down)> mouseQueue = new List<(int, bool)>();
        internal static HashSet<KeyCode> keysQueued = new HashSet<KeyCode>();

        public static void SetLayers(params string[] names)
        {
            layers.Clear();
            layers.AddRange(names);
        }

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        public static void LoadFirstScene(string name)
        {
            LoadScene(name);
            remoteFrame = frameCount + 2;
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds * 60); i > 0; i--)
                Frame();
        }

        public static void SetMouseButton(int button, bool down) => mouseQueue.Add((button, down));
        public static void PressKey(KeyCode key) => keysQueued.Add(key);

        // Prefab assets are not in the scene: the root and all below it count as inactive in hierarchy.
        public static GameObject MakePrefab(GameObject root)
        {
            root.prefab = true;
            return root;
        }
    }
}
