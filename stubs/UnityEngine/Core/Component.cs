// Stand-in for Unity's Component and Behaviour: what a component reaches on its GameObject, and enabled.
namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }

        public override string name
        {
            get { return go.name; }
            set { go.name = value; }
        }

        public string tag
        {
            get { return go.tag; }
            // Any string is taken as a tag here; Unity throws when the tag is not defined in the
            // project's tag list.
            set { go.tag = value; }
        }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                Host.OnEnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled { get { return _enabled && go.activeInHierarchy; } }
    }
}
