// Stand-in for UnityEngine's Object (headless engine for this project): fake null, Destroy, Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed, dying;
        string objName = "";

        public virtual string name
        {
            get => objName;
            set => objName = value;
        }

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = !a, bn = !b;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && !this;
        public override int GetHashCode() => base.GetHashCode();

        public static void Destroy(Object o)
        {
            if (!o || o.dying)
                return;
            o.dying = true;
            EngineHost.pendingDestroy.Add(o);
        }

        public static void DestroyImmediate(Object o)
        {
            if (o)
                EngineHost.DestroyNow(o);
        }

        public static void DontDestroyOnLoad(Object o)
        {
            // Marks the root even when o sits lower in a hierarchy; Unity only accepts root
            // objects and logs a warning otherwise.
            Holder(o).transform.root.go.keep = true;
        }

        // Components of the type on active objects, in creation order.
        public static Object[] FindObjectsOfType(Type type)
        {
            // Only components are collected, so asking for GameObject finds nothing; Unity returns
            // the active GameObjects for that type.
            var found = new List<Object>();
            foreach (GameObject go in EngineHost.objects)
                if (go && go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (type.IsInstanceOfType(c))
                            found.Add(c);
            return found.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            Transform t = Holder(original).transform;
            return Clone(original, t.position, t.rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Clone(original, position, rotation);

        // As in Unity, instantiating null is an argument error.
        static GameObject Holder(Object o) => o == null ? throw new ArgumentException("Instantiate: the original is null") : o is Component c ? c.gameObject : (GameObject)o;

        static T Clone<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject src = Holder(original);
            var map = new Dictionary<Object, Object>();
            EngineHost.suspend++;
            GameObject copy = CopyTree(src, map);
            copy.name = src.name + "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform))
                    CopyFields(c, (Component)pair.Value, map);
            EngineHost.suspend--;
            EngineHost.Sync(copy);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name);
            go.active = src.active;
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            foreach (Component c in src.components)
            {
                Component n;
                if (c is Transform t)
                {
                    if (t is RectTransform)
                        go.AddComponent<RectTransform>();
                    n = go.transform;
                    go.transform.CopyLocal(t);
                }
                else
                {
                    n = (Component)Activator.CreateInstance(c.GetType());
                    go.Attach(n);
                }
                if (c is Behaviour b)
                    ((Behaviour)n).enabledSelf = b.enabledSelf;
                map[c] = n;
            }
            foreach (Transform child in src.transform)
                CopyTree(child.gameObject, map).transform.SetParent(go.transform, false);
            return go;
        }

        // Serialized state: public fields of scripts, all fields of the stand-ins' own types.
        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            // Unity also copies private fields marked SerializeField and skips public fields of
            // types it cannot serialize, such as dictionaries, which this copy shares by
            // reference.
            for (Type t = from.GetType(); t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool native = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (native || f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute)))
                        f.SetValue(to, Remap(f.GetValue(from), map));
            }
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            if (v == null || v is string || v.GetType().IsValueType)
                return v;
            if (v is Object o)
                return map.TryGetValue(o, out Object n) ? n : o;
            Type t = v.GetType();
            if (v is Array a)
            {
                var na = (Array)a.Clone();
                if (!t.GetElementType().IsValueType)
                    for (int i = 0; i < na.Length; i++)
                        na.SetValue(Remap(na.GetValue(i), map), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v)
                    nl.Add(Remap(e, map));
                return nl;
            }
            // Unity copies plain [Serializable] classes by value.
            if (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t))
            {
                object c = Activator.CreateInstance(t, true);
                CopyFields(v, c, map);
                return c;
            }
            return v;
        }
    }
}
