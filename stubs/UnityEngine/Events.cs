// Stand-in for the Unity engine's UnityEvent and UnityAction: listeners called in the order they were added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        internal abstract UnityEventBase Copy();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        /// <summary>
        /// Only listeners added at run time are kept here, so Invoke calls just those; unlike
        /// Unity, there are no persistent listeners set up in the Inspector.
        /// </summary>
        List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }

        public void Invoke()
        {
            foreach (UnityAction a in listeners.ToArray())
                a();
        }

        internal override UnityEventBase Copy()
        {
            var e = (UnityEvent)Activator.CreateInstance(GetType(), true);
            e.listeners.AddRange(listeners);
            return e;
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> a in listeners.ToArray())
                a(arg0);
        }

        internal override UnityEventBase Copy()
        {
            var e = (UnityEvent<T0>)Activator.CreateInstance(GetType(), true);
            e.listeners.AddRange(listeners);
            return e;
        }
    }
}
