// Stand-in for Unity's Instantiate: clones a GameObject hierarchy with every component's serialized fields;
// references that point inside the original point at the clone's objects, others are kept; runtime
// listeners of UnityEvents are not serialized, so the clone's events start empty. Awake and OnEnable run
// on the clone once it is whole.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        internal static Object Instantiate(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
        {
            var sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo == null) throw new ArgumentException("Instantiate clones GameObjects and components only", nameof(original));

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root;
            using (Host.Suspend())
            {
                root = CloneNode(sourceGo.transform, map);
                root.name = sourceGo.name + "(Clone)";
                foreach (var pair in map)
                    if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
                if (placed) root.transform.SetParent(parent, false);
                root.transform.position = placed ? position : sourceGo.transform.position;
                root.transform.rotation = placed ? rotation : sourceGo.transform.rotation;
            }
            if (root.activeInHierarchy && !SceneManagement.SceneManager.IsBuilding(root.scene)) Host.WakeTree(root.transform);
            return original is Component c ? (Object)root.components[sourceGo.components.IndexOf(c)] : root;
        }

        static GameObject CloneNode(Transform source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { tag = source.gameObject.tag };
            if (source is RectTransform rect)
            {
                go.UseRectTransform();
                var target = (RectTransform)go.transform;
                // Of the rect's own values only sizeDelta and pivot are carried over, while
                // Unity's Instantiate copies every RectTransform property, anchors included.
                target.sizeDelta = rect.sizeDelta;
                target.pivot = rect.pivot;
            }
            go.transform.localPosition = source.localPosition;
            go.transform.localRotation = source.localRotation;
            go.transform.localScale = source.localScale;
            go.SetActive(source.gameObject.activeSelf);
            map[source.gameObject] = go;
            map[source] = go.transform;
            for (int i = 1; i < source.gameObject.components.Count; i++)
            {
                var original = source.gameObject.components[i];
                var clone = go.AddComponentInternal(original.GetType());
                Host.TrackClone(clone);
                if (original is Behaviour b) ((Behaviour)clone).enabled = b.enabled;
                map[original] = clone;
            }
            foreach (var child in source.children)
                CloneNode(child, map).transform.SetParent(go.transform, false);
            return go;
        }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (var field in SerializedFields.Fields(source.GetType()))
                field.SetValue(target, CloneValue(field.GetValue(source), map));
        }

        static object CloneValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _:
                    return value;
                case Events.UnityEventBase _:
                    // A fresh event is made, so every listener is dropped; Unity's Instantiate
                    // keeps the persistent listeners set up in the inspector and drops only those
                    // added at runtime.
                    return Activator.CreateInstance(value.GetType(), true);
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) newArray.SetValue(CloneValue(array.GetValue(i), map), i);
                    return newArray;
                case IList list when SerializedFields.IsList(value.GetType()):
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) newList.Add(CloneValue(item, map));
                    return newList;
            }
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || type.Assembly == typeof(Object).Assembly && type.IsValueType) return value;
            var copy = type.IsValueType ? s_MemberwiseClone.Invoke(value, null) : RuntimeHelpers.GetUninitializedObject(type);
            if (!type.IsValueType && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                copy = Activator.CreateInstance(type, true);
            CopyFields(value, copy, map);
            return copy;
        }
    }
}
