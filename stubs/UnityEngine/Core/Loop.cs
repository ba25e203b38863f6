// Stand-in for Unity's player loop (headless engine for this project): life cycle, frame, scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        internal sealed class Invocation
        {
            internal MonoBehaviour owner;
            internal string method;
            internal float due, repeat;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static int suspend, frameCount, remoteFrame = -1;
        internal static string pendingScene, activeScene = "";
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static double fixedAcc;

        // A script's method by name, private ones and those of base scripts included.
        internal static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo mi))
                return mi;
            for (Type t = type; mi == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && (mi == null || m.GetParameters().Length == 0))
                        mi = m;
            return methods[(type, name)] = mi;
        }

        // Calls a script method as Unity does: an exception is logged and the frame goes on.
        internal static object Call(MonoBehaviour m, MethodInfo mi, object arg = null)
        {
            if (mi == null)
                return null;
            try
            {
                object[] args = mi.GetParameters().Length == 0 ? null : new[] { arg };
                return mi.Invoke(m, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Log("[Exception] " + e);
                return null;
            }
        }

        // Sends a message to every script on the object (also disabled ones), e.g. OnCollisionEnter.
        internal static void SendMessage(GameObject go, string name, object arg = null)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour m && !m.destroyed)
                    Call(m, Find(m.GetType(), name), arg);
        }

        static void Send(MonoBehaviour m, string name) => Call(m, Find(m.GetType(), name));

        static void Subtree(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform t in go.transform.children.ToArray())
                Subtree(t.gameObject, into);
        }

        // Brings the scripts under go in line with their object's state: Awake, OnEnable, OnDisable.
        internal static void Sync(GameObject go)
        {
            if (suspend > 0)
                return;
            var all = new List<GameObject>();
            Subtree(go, all);
            foreach (GameObject g in all)
                foreach (Component c in g.components.ToArray())
                    if (c is MonoBehaviour m)
                        SyncOne(m);
            if (!go.activeInHierarchy)
                foreach (Coroutine r in routines)
                    if (!r.owner.go.activeInHierarchy)
                        r.done = true;
        }

        internal static void SyncOne(MonoBehaviour m)
        {
            if (suspend > 0 || m.destroyed)
                return;
            bool act = m.go.activeInHierarchy;
            if (act && !m.awoken)
            {
                m.awoken = true;
                Send(m, "Awake");
                act = m.go.activeInHierarchy;
            }
            bool want = act && m.enabledSelf && m.awoken && !m.destroyed;
            if (want != m.live)
            {
                m.live = want;
                Send(m, want ? "OnEnable" : "OnDisable");
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed)
                return;
            o.dying = true;
            if (o is GameObject go)
            {
                var all = new List<GameObject>();
                Subtree(go, all);
                foreach (GameObject g in all)
                    foreach (Component c in g.components)
                        if (c is MonoBehaviour m && m.live)
                        {
                            m.live = false;
                            Send(m, "OnDisable");
                        }
                foreach (GameObject g in all)
                    foreach (Component c in g.components)
                        if (c is MonoBehaviour m && m.awoken && !m.destroyed)
                            Send(m, "OnDestroy");
                foreach (GameObject g in all)
                {
                    g.destroyed = g.dying = true;
                    foreach (Component c in g.components)
                        c.destroyed = c.dying = true;
                }
                go.transform.parentT?.children.Remove(go.transform);
            }
            else if (o is Component c)
            {
                if (c is MonoBehaviour m)
                {
                    if (m.live)
                    {
                        m.live = false;
                        Send(m, "OnDisable");
                    }
                    if (m.awoken)
                        Send(m, "OnDestroy");
                }
                // Any component, a Transform too, is removed here; Unity refuses to destroy a
                // Transform and logs an error instead.
                c.destroyed = true;
                c.go.components.Remove(c);
            }
            else
                o.destroyed = true;
        }

        internal static void LoadScene(string name)
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.parentT == null && !go.keep)
                    DestroyNow(go);
            objects.RemoveAll(g => g.destroyed);
            activeScene = name;
            // Like a scene file, the whole scene is made before any Awake runs.
            suspend++;
            // An unregistered name throws KeyNotFoundException here, whereas Unity logs an error
            // that the scene is not in the build settings.
            scenes[name]();
            suspend--;
            foreach (GameObject go in objects.ToArray())
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour m)
                        SyncOne(m);
            SceneLoaded?.Invoke(name);
        }

        static bool Ready(MonoBehaviour m) => m.live && m.started && !m.dying && !m.go.dying;

        static void Each(string message)
        {
            foreach (MonoBehaviour m in behaviours.ToArray())
                if (Ready(m))
                    Send(m, message);
        }

        public static void Frame()
        {
            frameCount++;
            behaviours.RemoveAll(b => b.destroyed);
            objects.RemoveAll(g => g.destroyed);
            Input.NextFrame();
            // Every frame lasts exactly a sixtieth of a second times timeScale, while Unity
            // measures the real time between frames.
            Time.deltaTime = Time.timeScale / 60f;
            Time.now += Time.deltaTime;
            if (pendingScene != null)
            {
                string s = pendingScene;
                pendingScene = null;
                LoadScene(s);
            }
            for (bool any = true; any;)
            {
                any = false;
                foreach (MonoBehaviour m in behaviours.ToArray())
                    if (m.live && !m.started && !m.dying && !m.go.dying)
                    {
                        any = m.started = true;
                        if (Call(m, Find(m.GetType(), "Start")) is IEnumerator e)
                            Start(m, e, null);
                    }
            }
            if (frameCount == remoteFrame)
                RemoteSettings.Raise();
            float dt = Time.deltaTime;
            Time.deltaTime = Time.fixedDeltaTime;
            for (fixedAcc += dt; fixedAcc >= Time.fixedDeltaTime - 1e-6; fixedAcc -= Time.fixedDeltaTime)
            {
                Each("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
            }
            Time.deltaTime = dt;
            Each("Update");
            RunInvokes();
            RunRoutines(false);
            Each("LateUpdate");
            RunRoutines(true);
            while (pendingDestroy.Count > 0)
            {
                Object[] list = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in list)
                    DestroyNow(o);
            }
        }

        static void RunInvokes()
        {
            foreach (Invocation inv in invokes.ToArray())
            {
                while (invokes.Contains(inv) && inv.due <= Time.time + 1e-4f)
                {
                    if (inv.owner.destroyed || inv.repeat <= 0)
                        invokes.Remove(inv);
                    else
                        inv.due += inv.repeat;
                    if (!inv.owner.destroyed)
                        Call(inv.owner, Find(inv.owner.GetType(), inv.method));
                }
            }
        }

        internal static Coroutine Start(MonoBehaviour m, IEnumerator body, string name)
        {
            var c = new Coroutine { owner = m, body = body, name = name };
            if (!m.go.activeInHierarchy)
            {
                Log("[Error] Coroutine couldn't be started because the game object '" + m.name + "' is inactive!");
                return c;
            }
            routines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            c.frame = frameCount;
            bool more;
            try
            {
                more = c.body.MoveNext();
            }
            catch (Exception e)
            {
                Log("[Exception] " + e);
                more = false;
            }
            c.done = !more;
            c.wait = more ? c.body.Current : null;
        }

        static void RunRoutines(bool endOfFrame)
        {
            foreach (Coroutine c in routines.ToArray())
            {
                if (c.done)
                    continue;
                // Any yielded value other than WaitForEndOfFrame or a CustomYieldInstruction waits
                // just one frame, a nested Coroutine or IEnumerator included; Unity waits for a
                // yielded coroutine to finish and runs a yielded IEnumerator as a nested one.
                if (c.owner.destroyed || !c.owner.go.activeInHierarchy)
                    c.done = true;
                else if (c.wait is WaitForEndOfFrame ? endOfFrame : !endOfFrame && c.frame < frameCount
                    && !(c.wait is CustomYieldInstruction y && y.keepWaiting))
                    Step(c);
            }
            routines.RemoveAll(c => c.done);
        }
    }
}
