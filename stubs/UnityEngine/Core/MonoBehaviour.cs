// Stand-in for UnityEngine's MonoBehaviour (headless engine for this project): Invoke and coroutines.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, live, started;

        public MonoBehaviour()
        {
            EngineHost.behaviours.Add(this);
        }

        /// <summary>
        /// A name with no such method does nothing when due; Unity logs that the method couldn't be
        /// called.
        /// </summary>
        public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, -1f);

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            EngineHost.invokes.Add(new EngineHost.Invocation { owner = this, method = methodName, due = Time.time + time, repeat = repeatRate });
        }

        public void CancelInvoke() => EngineHost.invokes.RemoveAll(i => i.owner == (object)this);
        public void CancelInvoke(string methodName) => EngineHost.invokes.RemoveAll(i => i.owner == (object)this && i.method == methodName);
        public bool IsInvoking(string methodName) => EngineHost.invokes.Exists(i => i.owner == (object)this && i.method == methodName);

        public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.Start(this, routine, null);

        public Coroutine StartCoroutine(string methodName, object value) =>
            EngineHost.Start(this, (IEnumerator)EngineHost.Call(this, EngineHost.Find(GetType(), methodName), value), methodName);

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in EngineHost.routines)
                if (c.owner == (object)this && c.name == methodName)
                    c.done = true;
        }
    }
}
