// Stand-in for UnityEngine's coroutine handle and yield instructions (headless engine for this project).
using System.Collections;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator body;
        internal string name;
        internal object wait;
        internal int frame;
        internal bool done;
    }

    public sealed class WaitForEndOfFrame
    {
    }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }
}
