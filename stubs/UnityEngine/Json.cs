// Stand-in for the Unity engine's JsonUtility, handing on to Newtonsoft.Json with Unity's field rules and pretty-print layout.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) { return ToJson(obj, false); }

        // Unity's layout: 4-space indent, "key": value, \n line ends; null strings as "", null objects with default fields.
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
                return "";
            var sw = new StringWriter { NewLine = "\n" };
            using (var writer = new JsonTextWriter(sw))
            {
                writer.Formatting = prettyPrint ? Formatting.Indented : Formatting.None;
                writer.Indentation = 4;
                // A top-level array or primitive is written here as a JSON array or a bare value;
                // Unity's JsonUtility supports only objects and structs at the top level.
                ToToken(obj, obj.GetType()).WriteTo(writer);
            }
            return sw.ToString();
        }

        public static T FromJson<T>(string json)
        {
            // Unlike Unity, a type derived from UnityEngine.Object is created here with Activator.
            // Unity's FromJson throws an ArgumentException for such types and requires
            // FromJsonOverwrite.
            object target = typeof(T).IsValueType ? Activator.CreateInstance(typeof(T)) : Create(typeof(T));
            Fill(target, JObject.Parse(json));
            return (T)target;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            Fill(objectToOverwrite, JObject.Parse(json));
        }

        // Public and [SerializeField] instance fields, base class first, not readonly, not [NonSerialized].
        static IEnumerable<FieldInfo> Fields(Type type)
        {
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                chain.Insert(0, t);
            foreach (Type t in chain)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized)
                        continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))
                        continue;
                    if (Serializable(f.FieldType))
                        yield return f;
                }
        }

        static Type ElementType(Type t)
        {
            if (t.IsArray)
                return t.GetElementType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return t.GetGenericArguments()[0];
            return null;
        }

        static bool Leaf(Type t) { return t.IsPrimitive || t.IsEnum || t == typeof(string); }

        static bool Serializable(Type t)
        {
            Type e = ElementType(t);
            if (e != null)
                return ElementType(e) == null && Serializable(e);
            if (Leaf(t))
                return true;
            // Fields that reference engine objects are left out here, while Unity writes them as
            // an object holding an instanceID.
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t);
        }

        static object Create(Type t)
        {
            return t == typeof(string) ? "" : Activator.CreateInstance(t, true);
        }

        static JToken ToToken(object value, Type type)
        {
            if (type == typeof(string))
                return new JValue((string)value ?? "");
            if (type.IsEnum)
                return new JValue(Convert.ToInt64(value));
            if (type.IsPrimitive)
                return new JValue(value);
            Type e = ElementType(type);
            if (e != null)
            {
                var array = new JArray();
                if (value != null)
                    foreach (object item in (IEnumerable)value)
                        array.Add(ToToken(item, e));
                return array;
            }
            if (value == null)
                value = Create(type);
            var o = new JObject();
            foreach (FieldInfo f in Fields(value.GetType()))
                o[f.Name] = ToToken(f.GetValue(value), f.FieldType);
            return o;
        }

        // Sets the fields named in the JSON; others keep their values; unknown names are ignored.
        static void Fill(object target, JObject json)
        {
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                JToken token;
                if (json.TryGetValue(f.Name, out token))
                    f.SetValue(target, FromToken(token, f.FieldType, f.GetValue(target)));
            }
        }

        static object FromToken(JToken token, Type type, object existing)
        {
            if (Leaf(type))
            {
                if (token.Type == JTokenType.Null)
                    return type == typeof(string) ? null : existing;
                if (type.IsEnum)
                    return Enum.ToObject(type, token.Value<long>());
                return token.ToObject(type);
            }
            Type e = ElementType(type);
            if (e != null)
            {
                var items = new List<object>();
                if (token is JArray)
                    foreach (JToken item in token)
                        items.Add(FromToken(item, e, null));
                if (type.IsArray)
                {
                    Array array = Array.CreateInstance(e, items.Count);
                    for (int i = 0; i < items.Count; i++)
                        array.SetValue(items[i], i);
                    return array;
                }
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in items)
                    list.Add(item);
                return list;
            }
            object target = existing ?? Create(type);
            if (token is JObject)
                Fill(target, (JObject)token);
            return target;
        }
    }
}
