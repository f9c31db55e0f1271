// Stand-in for the Unity engine: Animator driven by a small controller table from the scene builder, and legacy Animation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        [Serializable]
        internal class Transition
        {
            public int parameter;
            public string state;
            public float length;
            public string next;
            public bool whenFalse;
        }

        internal List<Transition> table = new List<Transition>();
        internal Dictionary<string, float> lengths = new Dictionary<string, float>();
        internal Dictionary<string, float> alphas = new Dictionary<string, float>();
        internal Dictionary<int, bool> bools = new Dictionary<int, bool>();
        internal Dictionary<int, int> ints = new Dictionary<int, int>();
        internal Dictionary<int, float> floats = new Dictionary<int, float>();
        internal List<int> triggers = new List<int>();
        internal string defaultState = "Entry";
        internal string state;
        internal float normalizedTime;

        public float speed { get; set; } = 1f;

        // ---- the table (host side) ----

        // When parameter is set (trigger, bool true, integer nonzero; with whenFalse, bool false) the state becomes `state`; with `next`, it moves on at normalizedTime 1.
        public void AddTransition(string parameter, string state, float clipLength = 0, string next = null, bool whenFalse = false)
        {
            table.Add(new Transition { parameter = StringToHash(parameter), state = state, length = clipLength, next = next, whenFalse = whenFalse });
            lengths[state] = clipLength;
        }

        // The state's clip sets the object's CanvasGroup alpha, and interactable and blocksRaycasts while alpha > 0;
        // the current state (the default one at first) sets it at once.
        public void SetStateAlpha(string state, float alpha)
        {
            alphas[state] = alpha;
            if (state == Current)
                ApplyAlpha(state);
        }

        public void SetDefaultState(string state) { defaultState = state; }

        string Current { get { return state ?? defaultState; } }

        void Enter(string s)
        {
            for (int hops = 0; s != null && hops < 16; hops++)
            {
                state = s;
                ApplyAlpha(s);
                float length;
                lengths.TryGetValue(s, out length);
                normalizedTime = length > 0 ? 0 : 1;
                if (length > 0)
                    return;
                s = Next(s);
            }
        }

        void ApplyAlpha(string s)
        {
            float alpha;
            CanvasGroup group = GetComponent<CanvasGroup>();
            if (alphas.TryGetValue(s, out alpha) && group != null)
            {
                group.alpha = alpha;
                group.interactable = group.blocksRaycasts = alpha > 0;
            }
        }

        string Next(string s)
        {
            foreach (Transition t in table)
                if (t.state == s && t.next != null)
                    return t.next;
            return null;
        }

        /// <summary>
        /// A matching transition fires from whatever state is current, as if from Any State,
        /// whereas Unity takes a transition only out of its own source state unless it starts from
        /// Any State.
        /// </summary>
        bool Fire(int parameter, bool value = true)
        {
            foreach (Transition t in table)
                if (t.parameter == parameter && t.whenFalse != value)
                {
                    Enter(t.state);
                    return true;
                }
            return false;
        }

        // Called by Engine.Step once a frame, after Update.
        internal void Simulate(float dt)
        {
            if (!enabled)
                return;
            foreach (int id in triggers.ToArray())
                if (Fire(id))
                    triggers.Remove(id);
            if (state == null)
                return;
            float length;
            lengths.TryGetValue(state, out length);
            if (length > 0)
                normalizedTime += dt * speed / length;
            if (normalizedTime >= 1)
            {
                string next = Next(state);
                if (next != null)
                    Enter(next);
            }
        }

        // ---- parameters ----

        public static int StringToHash(string name)
        {
            unchecked
            {
                uint h = 2166136261;
                foreach (char c in name)
                    h = (h ^ c) * 16777619;
                return (int)h;
            }
        }

        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        /// <summary>
        /// The state changes inside this call when a transition matches, whereas Unity stores the
        /// parameter and evaluates transitions during its own animator update.
        /// </summary>
        public void SetTrigger(int id)
        {
            if (!Fire(id) && !triggers.Contains(id))
                triggers.Add(id);
        }

        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public void SetBool(int id, bool value)
        {
            bools[id] = value;
            Fire(id, value);
        }

        public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
        /// <summary>
        /// Any nonzero value fires the parameter's transitions, whereas Unity compares an integer
        /// with each condition's threshold.
        /// </summary>
        public void SetInteger(int id, int value)
        {
            ints[id] = value;
            if (value != 0)
                Fire(id);
        }

        public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
        /// <summary>
        /// The value is only stored and never fires a transition, whereas in Unity a float can meet
        /// a transition's Greater or Less condition.
        /// </summary>
        public void SetFloat(int id, float value) { floats[id] = value; }

        public bool isInitialized { get { return gameObject.activeInHierarchy && !gameObject.InPrefab; } }

        // Layers are ignored: one state machine per animator.
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            float length;
            lengths.TryGetValue(Current, out length);
            return new AnimatorStateInfo(Current, state == null ? 0 : normalizedTime, length);
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string stateName;
        readonly float time;
        readonly float clipLength;

        internal AnimatorStateInfo(string name, float normalizedTime, float length)
        {
            stateName = name;
            time = normalizedTime;
            clipLength = length;
        }

        // The full name ("Layer.State") or the state's own name.
        public bool IsName(string name)
        {
            return name == stateName || name == ShortName;
        }

        string ShortName { get { int dot = stateName.LastIndexOf('.'); return dot < 0 ? stateName : stateName.Substring(dot + 1); } }

        public int fullPathHash { get { return Animator.StringToHash(stateName); } }
        public float normalizedTime { get { return time; } }
        public float length { get { return clipLength; } }
    }

    // Legacy animation: a played clip is recorded; nothing plays over time.
    public class Animation : Behaviour
    {
        internal string lastPlayed;

        public bool isPlaying { get { return false; } }

        public bool Play()
        {
            lastPlayed = "";
            return true;
        }

        public bool Play(string animation)
        {
            lastPlayed = animation;
            return true;
        }
    }
}
