// Stand-in for UnityEngine's Rect (headless engine for this project).
namespace UnityEngine
{
    public struct Rect
    {
        public float width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.width = width;
            this.height = height;
        }
    }
}
