using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Builds a board from the real parts as a level scene holds one: a Circuit with the parts as its
    /// children, each part's connectors, meshes and displays as child objects, wired by OutConnection.
    /// The board stays inactive while it is built and wakes on Activate, as a loaded scene does.
    /// </summary>
    public sealed class Board
    {
        public readonly Circuit Circuit;

        public GameObject Root { get { return Circuit.gameObject; } }

        public Board(string name = "Board", float frequency = 10f)
        {
            var root = new GameObject(name);
            root.SetActive(false);
            Circuit = root.AddComponent<Circuit>().Set("_Frequency", frequency);
        }

        /// <summary>A part (or any script) on a new child object, its missing connectors, meshes and displays made.</summary>
        public T Add<T>(string name, Transform parent = null) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent ?? Root.transform, false);
            if (typeof(CircuitElement).IsAssignableFrom(typeof(T)))
            {
                go.AddComponent<AudioSource>();
                go.AddComponent<Animator>();
            }
            var part = go.AddComponent<T>();
            for (var type = typeof(T); type != typeof(MonoBehaviour); type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    Fill(part, field);
            return part;
        }

        void Fill(Component part, FieldInfo field)
        {
            var value = field.GetValue(part);
            var childName = field.Name.TrimStart('_');
            var type = field.FieldType;
            if (type == typeof(Transform) && value == null)
                field.SetValue(part, Child(part, childName).transform);
            else if (type == typeof(GameObject) && value == null)
                field.SetValue(part, Child(part, childName));
            else if (type == typeof(TextMesh) && value == null)
                field.SetValue(part, Child(part, childName).AddComponent<TextMesh>());
            else if (type == typeof(Animator) && value == null)
                field.SetValue(part, part.GetComponent<Animator>());
            else if ((type == typeof(Transform[]) || type == typeof(GameObject[])) && ((Array)value).Length == 0)
            {
                int count = field.Name == "_InputConnectors" ? ((CircuitElement)part).NumInputs : 2;
                var children = Enumerable.Range(0, count).Select(i => Child(part, childName + i)).ToArray();
                field.SetValue(part, type == typeof(GameObject[]) ? (object)children : children.Select(c => c.transform).ToArray());
            }
        }

        static GameObject Child(Component part, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(part.transform, false);
            return child;
        }

        /// <summary>Wires from's output to to's input at this connector index; a Pin or a rotary switch gets one more outgoing.</summary>
        public T Connect<T>(CircuitElement from, T to, int connector = 0) where T : CircuitElement
        {
            var connection = new OutConnection(to, connector);
            var many = from.GetType().GetField("_Outgoings", BindingFlags.Instance | BindingFlags.NonPublic);
            if (many != null)
                many.SetValue(from, ((OutConnection[])many.GetValue(from)).Concat(new[] { connection }).ToArray());
            else
                from.Set("_Outgoing", connection);
            return to;
        }

        /// <summary>A trace from one part to another's input.</summary>
        public Trace Trace(CircuitElement from, CircuitElement to, int connector = 0)
        {
            var trace = Add<Trace>("Trace " + from.name + " > " + to.name);
            Connect(from, trace);
            Connect(trace, to, connector);
            return trace;
        }

        /// <summary>A wire from one part to another's input, with a button that cuts it when the wire is Cutable.</summary>
        public Wire Wire(CircuitElement from, CircuitElement to, int connector = 0, bool cutable = true, string name = null)
        {
            var wire = Add<Wire>(name ?? "Wire " + from.name + " > " + to.name);
            wire.Cutable = cutable;
            Child(wire, "CutButton").AddComponent<UnityEngine.UI.Image>().gameObject.AddComponent<UnityEngine.UI.Button>();
            Connect(from, wire);
            Connect(wire, to, connector);
            return wire;
        }

        /// <summary>Wakes the board: Awake and OnEnable on every part, Start on the next frame.</summary>
        public Board Activate()
        {
            Root.SetActive(true);
            return this;
        }
    }
}
