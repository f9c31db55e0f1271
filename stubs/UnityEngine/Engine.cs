// Stand-in for the Unity engine: the host side (no such type in the real engine). Frame loop, scenes, prefabs, input injection, log.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;

        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Component> simulated = new List<Component>();   // animators and rigidbodies
        internal static readonly List<Camera> cameras = new List<Camera>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        static readonly List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();
        static List<MonoBehaviour> pendingAwake;

        internal static double time;
        internal static int frameCount;
        internal static double levelLoadTime;
        internal static bool inFrame;
        internal static int building;
        static string pendingScene;
        static int invokeSeq;
        internal static string activeScene = "";

        static TextWriter log = Console.Out;

        public static RuntimePlatform Platform { get; set; } = RuntimePlatform.WindowsPlayer;
        public static bool QuitRequested { get; internal set; }
        public static event Action Frame;
        public static event Action Resetting;

        // Host input that the event system delivers during the next frame's Update (a click, a typed text).
        static readonly List<Action> posted = new List<Action>();
        public static void Post(Action action) { posted.Add(action); }

        public static TextWriter Log { get { return log; } set { log = value ?? Console.Out; } }

        internal static void WriteLog(string line)
        {
            lock (scenes)
                log.WriteLine((line ?? "").Replace("\r\n", "\\n").Replace("\n", "\\n").Replace("\r", "\\n"));
        }

        // ---- registration ----

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        public static void RegisterPrefab(string resourcesPath, GameObject prefab)
        {
            if (prefab.transform.parent == null)
                prefab.prefabRoot = true;
            prefabs[resourcesPath] = prefab;
            var list = new List<MonoBehaviour>();
            foreach (Component c in prefab.GetComponentsInChildren<Component>(true))
                if (c is MonoBehaviour)
                    list.Add((MonoBehaviour)c);
            foreach (MonoBehaviour mb in list)
                Serialization.FillNullReferences(mb);
        }

        public static GameObject CreatePrefab(string name)
        {
            var go = new GameObject(name);
            go.prefabRoot = true;
            return go;
        }

        public static IEnumerable<GameObject> Roots
        {
            get
            {
                var result = new List<GameObject>();
                foreach (GameObject go in objects)
                    if (!go.destroyed && go.transform.parentT == null && !go.prefabRoot && !go.dontDestroy)
                        result.Add(go);
                foreach (GameObject go in objects)
                    if (!go.destroyed && go.transform.parentT == null && !go.prefabRoot && go.dontDestroy)
                        result.Add(go);
                return result;
            }
        }

        // Active world objects in hierarchy order.
        internal static IEnumerable<GameObject> WorldObjects(bool includeInactive)
        {
            foreach (GameObject root in Roots)
                foreach (GameObject go in Walk(root, includeInactive))
                    yield return go;
        }

        internal static List<GameObject> Walk(GameObject go, bool includeInactive)
        {
            var list = new List<GameObject>();
            Collect(go, includeInactive, list);
            return list;
        }

        static void Collect(GameObject go, bool includeInactive, List<GameObject> list)
        {
            if (!includeInactive && !go.activeSelfField)
                return;
            if (list.Count == 0 && !includeInactive && !go.activeInHierarchy)
                return;
            list.Add(go);
            foreach (Transform child in go.transform.children)
                Collect(child.go, includeInactive, list);
        }

        // ---- reset ----

        public static void Reset(string dataPath)
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.InPrefab)
                    go.MarkDestroyed();
            objects.RemoveAll(o => o.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            simulated.RemoveAll(c => c.destroyed);
            cameras.RemoveAll(c => c.destroyed);
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            posted.Clear();
            pendingScene = null;
            pendingAwake = null;
            building = 0;
            activeScene = "";
            Input.Reset();
            time = 0;
            frameCount = 0;
            levelLoadTime = 0;
            Time.fixedDeltaTime = 0.02f;
            Application.targetFrameRate = -1;
            QuitRequested = false;
            Directory.CreateDirectory(dataPath);
            Application.dataFolder = dataPath;
            PlayerPrefs.Load();
            if (Resetting != null)
                Resetting();
        }

        // ---- scenes ----

        public static void LoadScene(string name)
        {
            if (inFrame)
                pendingScene = name;
            else
                DoLoadScene(name);
        }

        static void DoLoadScene(string name)
        {
            Action build;
            if (!scenes.TryGetValue(name, out build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            foreach (GameObject root in Roots)
                if (!root.dontDestroy)
                    DestroyNow(root);
            activeScene = name;
            levelLoadTime = time;
            RunBuilder(build);
        }

        // Runs a scene builder with Awake/OnEnable deferred, fills null inspector references, then wakes.
        internal static void RunBuilder(Action build)
        {
            List<MonoBehaviour> outer = pendingAwake;
            var mine = new List<MonoBehaviour>();
            pendingAwake = mine;
            building++;
            try
            {
                build();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                building--;
                pendingAwake = outer;
            }
            foreach (MonoBehaviour mb in mine)
                if (!mb.destroyed && !mb.gameObject.InPrefab)
                    Serialization.FillNullReferences(mb);
            foreach (MonoBehaviour mb in mine)
                if (!mb.destroyed && !mb.awoken && !mb.gameObject.InPrefab && mb.gameObject.activeInHierarchy)
                    CallAwake(mb);
        }

        // Adds objects to the loaded scene as its scene file would (the player's add): build runs as a scene builder does.
        public static void AddToScene(Action build) { RunBuilder(build); }

        internal static bool Deferring { get { return building > 0; } }

        // ---- lifecycle ----

        internal static void ComponentAdded(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb != null)
            {
                behaviours.Add(mb);
                if (Deferring)
                    pendingAwake.Add(mb);
            }
            if (c is Animator || c is Rigidbody)
                simulated.Add(c);
            if (c is Camera)
                cameras.Add((Camera)c);
        }

        // Called after AddComponent (not during a builder or a clone): Awake and OnEnable at once on an active object.
        internal static void Wake(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb != null && !Deferring && !mb.awoken && !mb.gameObject.InPrefab && mb.gameObject.activeInHierarchy)
                CallAwake(mb);
        }

        internal static void CallAwake(MonoBehaviour mb)
        {
            mb.awoken = true;
            Messages.Send(mb, "Awake");
            if (!mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy && !mb.onEnabled)
            {
                mb.onEnabled = true;
                Messages.Send(mb, "OnEnable");
            }
        }

        // Brings the messages of a subtree in line with its active state (after SetActive, SetParent).
        internal static void Refresh(GameObject go)
        {
            if (Deferring || go.destroyed || go.InPrefab)
                return;
            bool active = go.activeInHierarchy;
            foreach (Component c in go.components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed)
                    continue;
                if (active && go.activeInHierarchy)
                {
                    if (!mb.awoken)
                        CallAwake(mb);
                    else if (mb.enabled && !mb.onEnabled)
                    {
                        mb.onEnabled = true;
                        Messages.Send(mb, "OnEnable");
                    }
                }
                else if (!active)
                {
                    if (mb.onEnabled)
                    {
                        mb.onEnabled = false;
                        Messages.Send(mb, "OnDisable");
                    }
                    StopCoroutines(mb, null);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (!child.destroyed && child.parentT == go.transform)
                    Refresh(child.gameObject);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            var mb = b as MonoBehaviour;
            if (mb == null || Deferring || !mb.awoken || mb.destroyed || mb.gameObject.InPrefab || !mb.gameObject.activeInHierarchy)
                return;
            if (mb.enabled && !mb.onEnabled)
            {
                mb.onEnabled = true;
                Messages.Send(mb, "OnEnable");
            }
            else if (!mb.enabled && mb.onEnabled)
            {
                mb.onEnabled = false;
                Messages.Send(mb, "OnDisable");
            }
        }

        // ---- destroy ----

        internal static void Destroy(Object obj, double delay)
        {
            if (obj == null)
                return;
            // Outside Step, a delay of zero or less destroys the object during this call. Unity's
            // Destroy always waits at least until the end of the current frame.
            if (!inFrame && delay <= 0)
                DestroyNow(obj);
            else
                destroyQueue.Add(new KeyValuePair<Object, double>(obj, time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null)
                return;
            var go = obj as GameObject;
            var comp = obj as Component;
            if (go != null)
            {
                if (go.transform.parentT != null)
                    go.transform.parentT.children.Remove(go.transform);
                go.transform.parentT = null;
                var all = new List<GameObject>(Walk(go, true));
                foreach (GameObject g in all)
                    foreach (Component c in g.components.ToArray())
                        if (c is MonoBehaviour && ((MonoBehaviour)c).onEnabled)
                        {
                            ((MonoBehaviour)c).onEnabled = false;
                            Messages.Send((MonoBehaviour)c, "OnDisable");
                        }
                foreach (GameObject g in all)
                    foreach (Component c in g.components.ToArray())
                        if (c is MonoBehaviour && ((MonoBehaviour)c).awoken)
                            Messages.Send((MonoBehaviour)c, "OnDestroy");
                foreach (GameObject g in all)
                    g.MarkDestroyed();
            }
            else if (comp != null)
            {
                if (comp is Transform)
                {
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    return;
                }
                var mb = comp as MonoBehaviour;
                if (mb != null && mb.onEnabled)
                {
                    mb.onEnabled = false;
                    Messages.Send(mb, "OnDisable");
                }
                if (mb != null && mb.awoken)
                    Messages.Send(mb, "OnDestroy");
                comp.gameObject.components.Remove(comp);
                comp.destroyed = true;
            }
            else
                obj.destroyed = true;
        }

        // ---- coroutines and invokes ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (routine == null)
                return null;
            if (!owner.gameObject.activeInHierarchy || owner.destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine, method);
            coroutines.Add(co);
            co.Advance();
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in coroutines)
                if (co.owner == owner && !co.done && (match == null || match(co)))
                    co.done = true;
        }

        struct PendingInvoke
        {
            public MonoBehaviour owner;
            public string method;
            public double due;
            public int seq;
        }

        internal static void Invoke(MonoBehaviour owner, string method, float delay)
        {
            invokes.Add(new PendingInvoke { owner = owner, method = method, due = time + Math.Max(0, delay), seq = ++invokeSeq });
        }

        const double Epsilon = 1e-5;

        internal static bool Reached(double due) { return time + Epsilon >= due; }

        static void RunInvokes()
        {
            var ready = invokes.FindAll(i => Reached(i.due));
            if (ready.Count == 0)
                return;
            ready.Sort((a, b) => a.due != b.due ? a.due.CompareTo(b.due) : a.seq.CompareTo(b.seq));
            foreach (PendingInvoke i in ready)
            {
                if (!invokes.Exists(x => x.seq == i.seq))
                    continue;
                invokes.RemoveAll(x => x.seq == i.seq);
                if (i.owner.destroyed)
                    continue;
                MethodInfo m = Messages.Find(i.owner.GetType(), i.method, true);
                if (m == null)
                {
                    Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
                    continue;
                }
                Messages.Call(i.owner, m);
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            Coroutine.phase++;
            foreach (Coroutine co in coroutines.ToArray())
                if (!co.done && co.Ready(endOfFrame))
                    co.Advance();
            coroutines.RemoveAll(c => c.done);
        }

        // ---- frame ----

        public static void Step()
        {
            if (inFrame)
                throw new InvalidOperationException("Engine.Step called inside a frame");
            inFrame = true;
            frameCount++;
            try
            {
                Input.NextFrame();
                if (pendingScene != null)
                {
                    string s = pendingScene;
                    pendingScene = null;
                    DoLoadScene(s);
                }
                // Rigidbodies advance exactly once per frame by FrameTime, ahead of Start and
                // Update. Unity steps physics at Time.fixedDeltaTime, zero or more times per
                // frame.
                foreach (Component c in simulated.ToArray())
                    if (c is Rigidbody && Live(c))
                        ((Rigidbody)c).Simulate(FrameTime);
                RunStarts();
                foreach (Action a in posted.ToArray())
                {
                    posted.Remove(a);
                    try { a(); }
                    catch (Exception e) { Debug.LogException(e); }
                }
                EventSystems.EventSystem.Process();
                foreach (MonoBehaviour mb in behaviours.ToArray())
                    if (mb.started && mb.UpdateMethod(false) != null && mb.enabled && Live(mb))
                        Messages.Call(mb, mb.UpdateMethod(false));
                RunCoroutines(false);
                RunInvokes();
                foreach (Component c in simulated.ToArray())
                    if (c is Animator && Live(c))
                        ((Animator)c).Simulate(FrameTime);
                if (Frame != null)
                {
                    try { Frame(); }
                    catch (Exception e) { Debug.LogException(e); }
                }
                foreach (MonoBehaviour mb in behaviours.ToArray())
                    if (mb.started && mb.UpdateMethod(true) != null && mb.enabled && Live(mb))
                        Messages.Call(mb, mb.UpdateMethod(true));
                RunCoroutines(true);
                foreach (KeyValuePair<Object, double> d in destroyQueue.ToArray())
                    if (Reached(d.Value))
                    {
                        destroyQueue.Remove(d);
                        DestroyNow(d.Key);
                    }
                behaviours.RemoveAll(b => b.destroyed);
                simulated.RemoveAll(c => c.destroyed);
                cameras.RemoveAll(c => c.destroyed);
                objects.RemoveAll(o => o.destroyed);
                if (pendingScene != null)
                {
                    string s = pendingScene;
                    pendingScene = null;
                    DoLoadScene(s);
                }
            }
            finally
            {
                inFrame = false;
                // Game time grows by exactly FrameTime each Step, whatever
                // Application.targetFrameRate holds and however long the frame really took. In
                // Unity, the frame delta follows the wall clock.
                time += FrameTime;
            }
        }

        static bool Live(Component c)
        {
            return !c.destroyed && !c.gameObject.destroyed && c.gameObject.activeInHierarchy && !c.gameObject.InPrefab;
        }

        static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (MonoBehaviour mb in behaviours.ToArray())
                    if (!mb.started && mb.awoken && mb.enabled && Live(mb))
                    {
                        mb.started = true;
                        any = true;
                        object r = Messages.Send(mb, "Start");
                        if (r is IEnumerator && Live(mb))
                            mb.StartCoroutine((IEnumerator)r);
                    }
            }
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / FrameTime - 1e-4);
            for (int i = 0; i < frames && !QuitRequested; i++)
                Step();
        }

        // ---- input ----

        public static void PressKey(KeyCode key) { Input.pendingKeys.Add(key); }

        public static void SetPointer(Vector3 screenPos, bool down) { Input.pendingPointer.Add(new KeyValuePair<Vector3, bool>(screenPos, down)); }

        public static void SetTouch(Vector3 screenPos, TouchPhase phase)
        {
            Input.pendingTouchSet = true;
            Input.pendingTouch = new Touch { position = screenPos, phase = phase, fingerId = 0, tapCount = 1 };
        }

        public static void EndTouch()
        {
            Input.pendingTouchSet = true;
            Input.pendingTouch = null;
        }

        /// <summary>The picture held up to the camera, WebCamTexture.Size square, bottom row first (null: none).</summary>
        public static Color32[] CameraFrame;
    }
}
