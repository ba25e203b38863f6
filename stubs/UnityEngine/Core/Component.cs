// Stand-in for UnityEngine's Component and Behaviour (headless engine for this project).
namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go.transform;
        /// <summary>
        /// Read-only here; Unity's Component.tag can also be set, changing the object's tag.
        /// </summary>
        public string tag => go.tag;

        public override string name
        {
            get => go.name;
            set => go.name = value;
        }

        public T GetComponent<T>() => go.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        internal bool enabledSelf = true;

        public bool enabled
        {
            get => enabledSelf;
            set
            {
                if (value == enabledSelf)
                    return;
                enabledSelf = value;
                if (this is MonoBehaviour m)
                    EngineHost.SyncOne(m);
            }
        }
    }
}
