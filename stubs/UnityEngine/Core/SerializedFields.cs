// Stand-in for Unity's serialization rules, shared by Instantiate and JsonUtility: the fields that Unity
// serializes are the instance fields that are public or [SerializeField], not [NonSerialized], readonly
// or constant, of a type that Unity can serialize; properties never.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class SerializedFields
    {
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        static readonly Type[] s_EngineBases = { typeof(object), typeof(ValueType), typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject) };

        /// <summary>The serialized fields of a type, base class fields first.</summary>
        internal static FieldInfo[] Fields(Type type)
        {
            if (s_Fields.TryGetValue(type, out var cached)) return cached;
            var chain = new List<Type>();
            for (var t = type; t != null && !s_EngineBases.Contains(t); t = t.BaseType) chain.Insert(0, t);
            var fields = chain
                .SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false)
                            && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                            && IsSerializable(f.FieldType))
                .ToArray();
            s_Fields[type] = fields;
            return fields;
        }

        /// <summary>As Unity's serializer leaves a new component: no serialized string, array, list, event or
        /// serializable class is null.</summary>
        internal static void FillDefaults(object target, int depth = 0)
        {
            // Defaults stop after eight nested levels here (depth 0 to 7); Unity's serializer goes
            // ten levels deep.
            if (depth > 7) return;
            foreach (var field in Fields(target.GetType()))
            {
                if (field.GetValue(target) != null) continue;
                var type = field.FieldType;
                if (type == typeof(string)) field.SetValue(target, "");
                else if (type.IsArray) field.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
                else if (!typeof(Object).IsAssignableFrom(type) && type.IsClass && !type.IsAbstract && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                {
                    var value = Activator.CreateInstance(type, true);
                    FillDefaults(value, depth + 1);
                    field.SetValue(target, value);
                }
            }
        }

        internal static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
            if (IsList(t)) return IsElement(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsGenericTypeDefinition || t.IsPointer) return false;
            if (t.IsValueType && t.Assembly == typeof(Object).Assembly) return true;
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType && t.Assembly != typeof(object).Assembly;
        }

        internal static bool IsList(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        static bool IsElement(Type t)
        {
            return !t.IsArray && !IsList(t) && IsSerializable(t);
        }
    }
}
