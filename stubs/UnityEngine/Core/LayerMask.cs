// Stand-in for UnityEngine's LayerMask (headless engine for this project): built-in layers plus the host's.
namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
        public int value;

        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };

        public static int NameToLayer(string layerName)
        {
            int i = System.Array.IndexOf(builtIn, layerName);
            if (i >= 0)
                return i;
            i = EngineHost.layers.IndexOf(layerName);
            return i < 0 ? -1 : i + 8;
        }
    }
}
