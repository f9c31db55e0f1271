// Stand-in for the Unity engine: MonoBehaviour (coroutines, Invoke) and the reflective message dispatch.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;
        [NonSerialized] internal bool onEnabled;
        [NonSerialized] MethodInfo update, lateUpdate;
        [NonSerialized] bool resolved;

        internal MethodInfo UpdateMethod(bool late)
        {
            if (!resolved)
            {
                update = Messages.Find(GetType(), "Update");
                lateUpdate = Messages.Find(GetType(), "LateUpdate");
                resolved = true;
            }
            return late ? lateUpdate : update;
        }

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Messages.FindCoroutine(GetType(), methodName, value != null);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            var routine = (IEnumerator)m.Invoke(this, value != null ? new[] { value } : null);
            return Engine.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(this, c => c.routine == routine); }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
                routine.done = true;
        }

        public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, c => c.method == methodName); }

        public void StopAllCoroutines() { Engine.StopCoroutines(this, null); }

        public void Invoke(string methodName, float time) { Engine.Invoke(this, methodName, time); }

        public static void print(object message) { Debug.Log(message); }
    }

    // Messages (Awake, Start, Update, ...) are found by name, public or not, declared in the script's class or a base class.
    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> cache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        static bool Stop(Type t)
        {
            return t == null || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(object);
        }

        internal static MethodInfo Find(Type type, string name, bool anyReturn = true)
        {
            Dictionary<string, MethodInfo> methods;
            if (!cache.TryGetValue(type, out methods))
                cache[type] = methods = new Dictionary<string, MethodInfo>();
            MethodInfo m;
            if (methods.TryGetValue(name, out m))
                return m;
            for (Type t = type; !Stop(t) && m == null; t = t.BaseType)
                m = t.GetMethod(name, Flags, null, Type.EmptyTypes, null);
            methods[name] = m;
            return m;
        }

        internal static MethodInfo FindCoroutine(Type type, string name, bool withArgument)
        {
            for (Type t = type; !Stop(t); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(Flags))
                    if (m.Name == name && typeof(IEnumerator).IsAssignableFrom(m.ReturnType) && m.GetParameters().Length == (withArgument ? 1 : 0))
                        return m;
            return null;
        }

        internal static object Send(Object target, string name)
        {
            MethodInfo m = Find(target.GetType(), name);
            return m == null ? null : Call(target, m);
        }

        internal static object Call(object target, MethodInfo m)
        {
            try
            {
                return m.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }
    }
}
