// Stand-in for the Unity engine: GameObject (components, active state, tags, Find).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal Transform transformField;
        [NonSerialized] internal bool activeSelfField = true;
        [NonSerialized] internal bool prefabRoot;
        [NonSerialized] internal bool dontDestroy;
        [NonSerialized] string tagField = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            Engine.objects.Add(this);
            transformField = new Transform();
            transformField.go = this;
            components.Add(transformField);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components)
                AddComponent(t);
        }

        public Transform transform { get { return transformField; } }
        public GameObject gameObject { get { return this; } }

        /// <summary>
        /// Unlike Unity, any string is accepted as a tag here, and there is no list of defined
        /// tags.
        /// </summary>
        public string tag { get { return tagField; } set { tagField = value ?? "Untagged"; } }
        /// <summary>
        /// Unlike Unity, any int is stored here; Unity accepts only layers 0 to 31 and reports an
        /// error for any other value.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// A tag that is not defined just gives false in this stub; Unity reports an undefined tag
        /// as an error.
        /// </summary>
        public bool CompareTag(string tag) { return tagField == tag; }

        public bool activeSelf { get { return activeSelfField; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transformField; t != null; t = t.parentT)
                    if (!t.go.activeSelfField)
                        return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfField == value)
                return;
            activeSelfField = value;
            Engine.Refresh(this);
        }

        internal GameObject Root
        {
            get
            {
                Transform t = transformField;
                while (t.parentT != null)
                    t = t.parentT;
                return t.go;
            }
        }

        internal bool InPrefab { get { return Root.prefabRoot; } }

        internal void MarkDestroyed()
        {
            destroyed = true;
            foreach (Component c in components)
                c.destroyed = true;
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform))
                return transformField;
            if (componentType == typeof(RectTransform))
                return EnsureRectTransform();
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && GetComponent(t) == null)
                        AddComponent(t);
            Component c = AddRaw(componentType);
            Engine.Wake(c);
            return c;
        }

        // Attaches a new component without any message.
        internal Component AddRaw(Type componentType)
        {
            if (componentType == typeof(RectTransform))
                return EnsureRectTransform();
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.go = this;
            components.Add(c);
            Engine.ComponentAdded(c);
            return c;
        }

        // As in the engine, a UI component turns the Transform into a RectTransform.
        internal RectTransform EnsureRectTransform()
        {
            var rt = transformField as RectTransform;
            if (rt != null)
                return rt;
            Transform old = transformField;
            rt = new RectTransform();
            rt.go = this;
            rt.localPos = old.localPos;
            rt.localRot = old.localRot;
            rt.localScl = old.localScl;
            rt.parentT = old.parentT;
            if (old.parentT != null)
                old.parentT.children[old.parentT.children.IndexOf(old)] = rt;
            rt.children.AddRange(old.children);
            foreach (Transform child in rt.children)
                child.parentT = rt;
            old.children.Clear();
            old.parentT = null;
            old.destroyed = true;
            components[components.IndexOf(old)] = rt;
            transformField = rt;
            return rt;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T)
                    return (T)(object)c;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in components)
                if (c is T)
                    list.Add((T)(object)c);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (GameObject go in Engine.Walk(this, includeInactive))
                foreach (Component c in go.components)
                    if (c is T)
                        return (T)(object)c;
            return default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            foreach (GameObject go in Engine.Walk(this, includeInactive))
                foreach (Component c in go.components)
                    if (c is T)
                        list.Add((T)(object)c);
            return list.ToArray();
        }

        // ---- find ----

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string first = slash < 0 ? path : path.Substring(0, slash);
                foreach (GameObject go in name.StartsWith("/") ? Engine.Roots : Engine.WorldObjects(false))
                    if (go.activeInHierarchy && go.name == first)
                    {
                        Transform t = slash < 0 ? go.transform : go.transform.Find(path.Substring(slash + 1));
                        if (t != null && t.gameObject.activeInHierarchy)
                            return t.gameObject;
                    }
                return null;
            }
            foreach (GameObject go in Engine.WorldObjects(false))
                if (go.name == name)
                    return go;
            return null;
        }

        /// <summary>
        /// A tag that is not defined gives null in this stub; Unity throws a UnityException
        /// instead.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Engine.WorldObjects(false))
                if (go.tagField == tag)
                    return go;
            return null;
        }

        /// <summary>
        /// An undefined tag gives an empty array in this stub; Unity throws a UnityException.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (GameObject go in Engine.WorldObjects(false))
                if (go.tagField == tag)
                    list.Add(go);
            return list.ToArray();
        }
    }
}
