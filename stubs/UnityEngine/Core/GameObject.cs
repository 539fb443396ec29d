// Stand-in for Unity's GameObject: components, activation, tags and the scene it belongs to.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Scene sceneRef;
        bool _activeSelf = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            Host.Register(this);
            AddComponentInternal(typeof(Transform));
        }

        /// <summary>Host-side convenience (Unity has it too): a named object with the given components.</summary>
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var type in components) AddComponent(type);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public string tag { get; set; } = "Untagged";
        public Scene scene { get { return transform.root.gameObject.sceneRef; } }

        public bool activeSelf { get { return _activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                var parent = transform.parent;
                return _activeSelf && (parent == null || parent.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool before = activeInHierarchy;
            _activeSelf = value;
            Host.OnActiveChanged(this, before);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform)) UseRectTransform();
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(required.m_Type0) == null) AddComponent(required.m_Type0);
            var component = AddComponentInternal(type);
            Host.OnComponentAdded(component);
            return component;
        }

        internal Component AddComponentInternal(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.go = this;
            SerializedFields.FillDefaults(component);
            components.Add(component);
            return component;
        }

        /// <summary>Host-side: swaps the Transform for a RectTransform, as a UI object has.</summary>
        internal void UseRectTransform()
        {
            if (transform is RectTransform) return;
            var old = transform;
            var rect = new RectTransform { go = this };
            components[0] = rect;
            old.MoveTo(rect);
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
                if (!c.destroyed && c is T t) return t;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        }

        public T[] GetComponents<T>()
        {
            return components.Where(c => !c.destroyed).OfType<T>().ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return transform.Subtree()
                .Where(t => includeInactive || t.gameObject.activeInHierarchy)
                .SelectMany(t => t.gameObject.GetComponents<T>())
                .ToArray();
        }

        /// <summary>
        /// Inactive objects are searched too; Unity's GetComponentInParent, without
        /// includeInactive, skips components on inactive GameObjects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that is not defined gives null here, unlike Unity, which throws.
            return Host.AllGameObjects().FirstOrDefault(go => go.tag == tag && go.activeInHierarchy);
        }
    }
}
