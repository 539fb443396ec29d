// Stand-in for Unity's JsonUtility, handed on to Newtonsoft.Json with Unity's rules: only the fields that
// Unity serializes (SerializedFields.Fields: public and [SerializeField] fields, base classes first, no
// properties, [NonSerialized] left out), nested [Serializable] classes, lists and arrays by the same rules,
// enums as numbers, null strings, lists and arrays written empty. References to UnityEngine.Object are left
// out (Unity writes their instance id). FromJson builds the object with its own constructor, so missing fields
// keep their initial values; empty, whitespace or unparsable input gives null (default(T)).
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFieldsResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            DateParseHandling = DateParseHandling.None,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            TypeNameHandling = TypeNameHandling.None,
            Formatting = Formatting.None,
        };

        /// <summary>The object's serialized fields as JSON; "" for null, as Unity's.</summary>
        public static string ToJson(object obj)
        {
            if (obj == null) return "";
            return JsonConvert.SerializeObject(obj, obj.GetType(), s_Settings);
        }

        public static T FromJson<T>(string json)
        {
            if (typeof(Object).IsAssignableFrom(typeof(T)))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + typeof(T).Name + ".'");
            if (string.IsNullOrWhiteSpace(json)) return default(T);
            try
            {
                return JsonConvert.DeserializeObject<T>(json, s_Settings);
            }
            catch (JsonException)
            {
                return default(T);
            }
        }

        sealed class UnityFieldsResolver : DefaultContractResolver
        {
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                var properties = new List<JsonProperty>();
                var names = new HashSet<string>();
                foreach (var field in SerializedFields.Fields(type))
                {
                    if (IsObjectReference(field.FieldType) || !names.Add(field.Name)) continue;
                    var property = CreateProperty(field, memberSerialization);
                    property.PropertyName = field.Name;
                    property.Readable = true;
                    property.Writable = true;
                    property.Ignored = false;
                    property.ValueProvider = new EmptyForNull(property.ValueProvider, field.FieldType);
                    properties.Add(property);
                }
                return properties;
            }

            static bool IsObjectReference(Type t)
            {
                if (t.IsArray) t = t.GetElementType();
                else if (SerializedFields.IsList(t)) t = t.GetGenericArguments()[0];
                return typeof(Object).IsAssignableFrom(t);
            }
        }

        /// <summary>As Unity writes them: a null string, list or array as an empty one.</summary>
        sealed class EmptyForNull : IValueProvider
        {
            readonly IValueProvider m_Inner;
            readonly Type m_Type;

            public EmptyForNull(IValueProvider inner, Type type)
            {
                m_Inner = inner;
                m_Type = type;
            }

            public object GetValue(object target)
            {
                var value = m_Inner.GetValue(target);
                if (value != null) return value;
                if (m_Type == typeof(string)) return "";
                if (m_Type.IsArray) return Array.CreateInstance(m_Type.GetElementType(), 0);
                if (SerializedFields.IsList(m_Type)) return Activator.CreateInstance(m_Type);
                return null;
            }

            public void SetValue(object target, object value)
            {
                m_Inner.SetValue(target, value);
            }
        }
    }
}
