// Stand-in for UnityEngine's Input and KeyCode (headless engine for this project); the host sets the state.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27
    }

    public static class Input
    {
        static readonly bool[] held = new bool[3], down = new bool[3], up = new bool[3];
        static HashSet<KeyCode> keys = new HashSet<KeyCode>();

        public static Vector3 mousePosition => EngineHost.MousePosition;
        public static bool GetMouseButton(int button) => held[button];
        public static bool GetMouseButtonDown(int button) => down[button];
        public static bool GetMouseButtonUp(int button) => up[button];
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);

        // One change per button a frame, so a press and release queued together take two frames.
        internal static void NextFrame()
        {
            for (int b = 0; b < 3; b++)
            {
                down[b] = up[b] = false;
                int i = EngineHost.mouseQueue.FindIndex(e => e.button == b);
                if (i < 0)
                    continue;
                bool d = EngineHost.mouseQueue[i].down;
                EngineHost.mouseQueue.RemoveAt(i);
                if (d != held[b])
                {
                    held[b] = d;
                    down[b] = d;
                    up[b] = !d;
                }
            }
            keys = EngineHost.keysQueued;
            EngineHost.keysQueued = new HashSet<KeyCode>();
        }
    }
}
