// Stand-in for the Unity engine's serialization as the scripts see it: Instantiate's copy, and scene references never left null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine
{
    internal static class Serialization
    {
        const BindingFlags Fields = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Assembly engine = typeof(Object).Assembly;

        // A field the engine would serialize: public or [SerializeField], not [NonSerialized], not readonly.
        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized)
                return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        static IEnumerable<FieldInfo> ScriptFields(Type type)
        {
            for (Type t = type; t != null && t.Assembly != engine; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields))
                    if (IsSerialized(f))
                        yield return f;
        }

        // ---- scene loading: null references become plain objects ----

        internal static void FillNullReferences(MonoBehaviour mb)
        {
            foreach (FieldInfo f in ScriptFields(mb.GetType()))
            {
                if (f.GetValue(mb) != null)
                    continue;
                Type t = f.FieldType;
                object value = null;
                if (t == typeof(string))
                    value = "";
                else if (t.IsArray && t.GetArrayRank() == 1)
                    value = Array.CreateInstance(t.GetElementType(), 0);
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                    value = Activator.CreateInstance(t);
                else if (t == typeof(GameObject) || (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract))
                {
                    // Unity leaves an unassigned GameObject or component field null. Here the
                    // field gets a new inactive child of the script's object, named after the
                    // field: the child itself, its Transform, or a component added to it.
                    var go = new GameObject(f.Name);
                    go.SetActive(false);
                    go.transform.SetParent(mb.transform, false);
                    value = t == typeof(GameObject) ? (object)go : t == typeof(Transform) ? go.transform : go.AddComponent(t);
                }
                else if (t == typeof(Sprite) || t == typeof(AudioClip) || t == typeof(Font) || t == typeof(Material))
                {
                    // Likewise, an unassigned Sprite, AudioClip, Font or Material field, which
                    // Unity leaves null, gets an empty object named after the field.
                    var o = (Object)Activator.CreateInstance(t, true);
                    o.name = f.Name;
                    value = o;
                }
                if (value != null)
                    f.SetValue(mb, value);
            }
        }

        // ---- Instantiate ----

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original is Component ? ((Component)original).gameObject : original as GameObject;
            if (source == null)
            {
                var copy = (Object)FormatterServices.GetUninitializedObject(original.GetType());
                // An object without a GameObject gets every field copied, private unserialized
                // ones too, unlike Unity, whose copy keeps only what it serializes.
                CopyFields(original, copy, new Dictionary<Object, Object>(), true);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(source, map);
            clone.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component)
                    CopyFields(pair.Key, pair.Value, map, false);
            if (parent != null)
            {
                clone.transform.parentT = parent;
                parent.children.Add(clone.transform);
            }
            if (position.HasValue)
            {
                clone.transform.position = position.Value;
                clone.transform.rotation = rotation.Value;
            }
            else if (parent != null && worldSpace)
            {
                Transform s = source.transform;
                clone.transform.position = s.position;
                clone.transform.rotation = s.rotation;
            }
            Engine.Refresh(clone);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name);
            go.activeSelfField = source.activeSelfField;
            go.tag = source.tag;
            go.layer = source.layer;
            if (source.transform is RectTransform)
                go.EnsureRectTransform();
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.components)
                if (!(c is Transform))
                    map[c] = go.AddRaw(c.GetType());
            foreach (Transform child in source.transform.children)
            {
                GameObject cc = CloneTree(child.gameObject, map);
                cc.transform.parentT = go.transform;
                go.transform.children.Add(cc.transform);
            }
            return go;
        }

        // Engine classes: every field but [NonSerialized] ones. Script classes: the serialized fields.
        static void CopyFields(object from, object to, Dictionary<Object, Object> map, bool all)
        {
            for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (f.IsLiteral || f.IsNotSerialized)
                        continue;
                    bool engineField = t.Assembly == engine;
                    if (!engineField && !all && (!IsSerialized(f) || !Serializable(f.FieldType)))
                        continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(Events.UnityEventBase).IsAssignableFrom(t))
                return true;
            if (t.IsArray)
                return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return Serializable(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsGenericType)
                return false;
            return t.Assembly == engine || t.IsDefined(typeof(SerializableAttribute), false);
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value == null || value is string || value is Delegate)
                return value;
            Type t = value.GetType();
            if (t.IsValueType)
                return value;
            var o = value as Object;
            if ((object)o != null)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            var ev = value as Events.UnityEventBase;
            if (ev != null)
                return ev.Copy();
            var array = value as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(List<>) || t.GetGenericTypeDefinition() == typeof(Dictionary<,>)))
            {
                var list = value as IList;
                if (list != null)
                {
                    var copy = (IList)Activator.CreateInstance(t);
                    foreach (object item in list)
                        copy.Add(CopyValue(item, map));
                    return copy;
                }
                var dict = (IDictionary)value;
                var dcopy = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in dict)
                    dcopy[e.Key] = CopyValue(e.Value, map);
                return dcopy;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false))
            {
                object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(t, true) : FormatterServices.GetUninitializedObject(t);
                CopyFields(value, copy, map, t.Assembly == engine);
                return copy;
            }
            return value;
        }
    }
}
