// Part of the player (the engine's part of starting the game): the commands read from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Each Run call handles one line of standard input: the verb picks a method, which finds
    /// objects by path through Find, acts through Engine, and steps frames so that the next command
    /// sees the result. Replies go to the writer given to the constructor, and errors meant for the
    /// user are thrown as CommandException.
    /// </summary>
    class Commands
    {
        /// <summary>
        /// Numbers are parsed and printed with the invariant culture, so "1.5" keeps its dot
        /// whatever the machine's locale is.
        /// </summary>
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        readonly TextWriter output;
        // The objects that add put a component on: screen shows their transform.
        readonly HashSet<GameObject> added = new HashSet<GameObject>();
        // The real time since the last command ended.
        readonly System.Diagnostics.Stopwatch sinceLast = System.Diagnostics.Stopwatch.StartNew();

        public Commands(TextWriter output) { this.output = output; }

        /// <summary>
        /// On Android and iOS, Pointer sends touches. On every other platform it sends a mouse-like
        /// pointer.
        /// </summary>
        static bool TouchPlatform => Engine.Platform == RuntimePlatform.Android || Engine.Platform == RuntimePlatform.IPhonePlayer;

        public void Run(string line)
        {
            // In an engine frames run all the time: a command reads and acts on the frame that the
            // pause before it brought (one frame is enough; wait gives the fast game time).
            if (sinceLast.Elapsed.TotalSeconds >= Engine.FrameTime)
                Engine.Step();
            // If commands arrive less than one FrameTime apart, no extra step runs before the
            // command, and the command acts on the frame that is already there.
            try
            {
                Command(line);
            }
            finally
            {
                // This is restarted in finally, so a command that throws still counts as the last
                // one for the next Run's timing.
                sinceLast.Restart();
            }
        }

        void Command(string line)
        {
            // The verb is the first word and rest is everything after it, trimmed. For example,
            // "click Canvas/Ok" gives the verb click and the rest Canvas/Ok.
            string verb = FirstWord(line, out string rest);
            switch (verb)
            {
                case "screen": Screen(); break;
                case "click": Click(rest); break;
                case "type": Type(rest); break;
                case "toggle": Toggle(rest); break;
                case "key": Key(rest); break;
                case "tap": Tap(rest); break;
                case "drag": Drag(rest); break;
                // The rest is read as seconds with the invariant culture. A bad number throws
                // FormatException, which Program reports with its type name rather than as a
                // CommandException.
                case "wait": Engine.Run(float.Parse(rest, Inv)); break;
                case "scan": QrCamera.Show(Unquote(rest)); break;
                case "add": Add(rest); break;
                // Any verb not listed here, including an empty one, ends as an "error:" reply and
                // does not stop the loop.
                default: throw new CommandException("unknown command " + verb);
            }
        }

        // ---- screen ----

        void Screen()
        {
            // The scene name comes first, then each root object depth-first, so every line's path
            // is its chain of names joined by "/".
            output.WriteLine("scene " + SceneManager.GetActiveScene().name);
            // ToList takes a copy of the roots before any of them is walked.
            foreach (GameObject root in Engine.Roots.ToList())
                Print(root.transform, root.name);
        }

        /// <summary>
        /// One object can print several lines, one each for a button, input, toggle, text, image
        /// and object part, before its children are walked with their paths extended.
        /// </summary>
        void Print(Transform t, string path)
        {
            GameObject go = t.gameObject;
            // The return comes before the children loop, so an inactive object hides its whole
            // subtree. The CanvasGroup check below works the same way.
            if (!go.activeInHierarchy)
                return;
            // A CanvasGroup at alpha 0 draws nothing below it.
            CanvasGroup group = go.GetComponent<CanvasGroup>();
            if (group != null && group.enabled && group.alpha <= 0f)
                return;

            Button button = go.GetComponent<Button>();
            InputField input = go.GetComponent<InputField>();
            UnityEngine.UI.Toggle toggle = go.GetComponent<UnityEngine.UI.Toggle>();
            Text text = go.GetComponent<Text>();
            if (button != null)
            {
                Text label = go.GetComponentInChildren<Text>();
                // The label is the first Text that GetComponentInChildren returns, and an empty
                // string if there is none. " disabled" is added only when IsInteractable is false.
                output.WriteLine("button " + path + " " + Quote(label != null ? label.text : "") + (button.IsInteractable() ? "" : " disabled"));
            }
            if (input != null)
                output.WriteLine("input " + path + " " + Quote(input.text));
            if (toggle != null)
                output.WriteLine("toggle " + path + " " + (toggle.isOn ? "on" : "off"));
            // A Text that is already printed as a button's label is left out here, so it does not
            // appear twice.
            if (text != null && text.enabled && !IsButtonLabel(text))
                output.WriteLine("text " + path + " " + Quote(text.text));
            // A UI image with a sprite (graph points, balls): its local position and colour.
            Image image = go.GetComponent<Image>();
            if (image != null && image.enabled && image.sprite != null)
                output.WriteLine("image " + path + " local=" + Vec(t.localPosition) + " colour=" + Hex(image.color) + " sprite=" + image.sprite.name);

            SpriteRenderer sprite = go.GetComponent<SpriteRenderer>();
            MeshRenderer mesh = go.GetComponent<MeshRenderer>();
            LineRenderer line = go.GetComponent<LineRenderer>();
            TextMesh textMesh = go.GetComponent<TextMesh>();
            Collider collider = go.GetComponent<Collider>();
            if (sprite != null || mesh != null || line != null || textMesh != null || collider != null || added.Contains(go))
            {
                // Only pos's x and y are printed, because Vec drops z.
                var s = new StringBuilder("object " + path + " pos=" + Vec(t.position));
                if (added.Contains(go))
                {
                    // Only objects placed by add get rotation, scale and the drawn counts.
                    s.Append(" rot=" + Vec3(t.eulerAngles) + " scale=" + Vec3(t.localScale));
                    // A script's texture on its material (DrawLine's mat.mainTexture): the pixels that differ from the first.
                    foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
                        foreach (FieldInfo f in mb.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                            if (f.GetValue(mb) is Material m && m.mainTexture is Texture2D tex)
                            {
                                Color32[] p = tex.GetPixels32();
                                // Each Material field whose mainTexture is a Texture2D adds one
                                // drawn= count: the pixels that differ from pixel 0 in any
                                // channel. For example, white, white, red, white gives drawn=1.
                                s.Append(" drawn=" + p.Count(c => c.r != p[0].r || c.g != p[0].g || c.b != p[0].b || c.a != p[0].a));
                            }
                }
                if (sprite != null && sprite.sprite != null)
                    s.Append(" sprite=" + sprite.sprite.name);
                if (textMesh != null)
                    s.Append(" text=" + Quote(textMesh.text));
                if (line != null)
                {
                    s.Append(" points=[");
                    // Points are read in index order, so the list follows the line as it is drawn.
                    for (int i = 0; i < line.positionCount; i++)
                        s.Append((i > 0 ? ", " : "") + Vec(line.GetPosition(i)));
                    s.Append("]");
                }
                output.WriteLine(s);
            }

            // Children are walked in sibling order, and each path is extended with "/" and the
            // child's name.
            foreach (Transform child in Children(t))
                Print(child, path + "/" + child.name);
        }

        /// <summary>A Text that is the label of its parent's Button is printed with the button.</summary>
        static bool IsButtonLabel(Text text)
        {
            // A Text at the root has no parent, so it cannot be a label.
            Transform parent = text.transform.parent;
            if (parent == null)
                return false;
            Button button = parent.GetComponent<Button>();
            // The Text counts as a label only when its direct parent has a Button whose first
            // child Text is this one. A Text nested deeper under a button prints as its own text
            // line too.
            return button != null && button.GetComponentInChildren<Text>() == text;
        }

        /// <summary>
        /// Each channel is clamped to 0..1, scaled to 255 and rounded with Math.Round's default
        /// to-even rule, so 0.5 gives 127.5, which becomes 128 (80). Alpha is not printed.
        /// </summary>
        static string Hex(Color c) =>
            "#" + string.Concat(new[] { c.r, c.g, c.b }.Select(f => ((int)Math.Round(Mathf.Clamp01(f) * 255)).ToString("X2")));

        /// <summary>
        /// At most two decimals are printed and trailing zeros are dropped, so 1.256 prints as 1.26
        /// and 3 prints as 3. Only x and y are printed.
        /// </summary>
        static string Vec(Vector3 v) => "(" + v.x.ToString("0.##", Inv) + ", " + v.y.ToString("0.##", Inv) + ")";

        static string Vec3(Vector3 v) => "(" + v.x.ToString("0.##", Inv) + ", " + v.y.ToString("0.##", Inv) + ", " + v.z.ToString("0.##", Inv) + ")";

        /// <summary>
        /// Backslashes are doubled before quotes are escaped, so the backslashes added for quotes
        /// are not doubled again. For example, a"b becomes "a\"b". Carriage returns are dropped and
        /// each newline becomes \n, which keeps every printed item on one line.
        /// </summary>
        static string Quote(string s) =>
            "\"" + (s ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "").Replace("\n", "\\n") + "\"";

        // ---- UI commands ----

        // Steps the frame that takes the input; when that frame loads a scene, one more, so that the new
        // scene's Start has run before the next command reads the screen.
        static void Settle()
        {
            Engine.Step();
            // A time since level load under one and a half frames means that the frame just
            // stepped loaded a scene, so a second step follows.
            if (Time.timeSinceLevelLoad < Engine.FrameTime * 1.5f)
                Engine.Step();
        }

        void Click(string path)
        {
            GameObject go = Find(path);
            Button button = go.GetComponent<Button>();
            if (button == null)
                throw new CommandException(path + " has no Button");
            // The button must be both active in the hierarchy and interactable. Otherwise nothing
            // is posted and the command replies with an error.
            if (!go.activeInHierarchy || !button.IsInteractable())
                throw new CommandException(path + " is not active and interactable");
            // The click is handed to Engine.Post rather than called here, and Settle then steps
            // the frame that takes it.
            Engine.Post(button.onClick.Invoke);
            Settle();
        }

        void Type(string rest)
        {
            string path = FirstWord(rest, out string text);
            // The text after the path may be quoted. For example, type Name "Ann Lee" sets the
            // text Ann Lee.
            text = Unquote(text);
            InputField input = Find(path).GetComponent<InputField>();
            if (input == null)
                throw new CommandException(path + " has no InputField");
            // Setting text alone does not call onEndEdit, so it is invoked with the same string,
            // as though the user had finished editing.
            Engine.Post(() => { input.text = text; input.onEndEdit.Invoke(text); });
            Settle();
        }

        void Toggle(string path)
        {
            UnityEngine.UI.Toggle toggle = Find(path).GetComponent<UnityEngine.UI.Toggle>();
            if (toggle == null)
                throw new CommandException(path + " has no Toggle");
            // The value is flipped rather than set, so running toggle twice brings it back.
            // Setting isOn on a UI Toggle fires its onValueChanged when the value changes.
            Engine.Post(() => toggle.isOn = !toggle.isOn);
            Settle();
        }

        void Key(string name)
        {
            KeyCode key;
            // Enum.TryParse is case-sensitive here, so "Return" is accepted and "return" is not. A
            // number string also parses, as that KeyCode value.
            if (!Enum.TryParse(name, out key))
                throw new CommandException("unknown key " + name);
            Engine.PressKey(key);
            // After the key is pressed, one step runs and Settle adds one or two more, so a key
            // costs two or three frames.
            Engine.Step();
            Settle();
        }

        // ---- pointer commands (the games) ----

        static Vector3 ScreenPoint(string path)
        {
            GameObject go = Find(path);
            UnityEngine.Camera camera = UnityEngine.Camera.main;
            if (camera == null)
                throw new CommandException("no main camera");
            Collider collider = go.GetComponent<Collider>();
            // A collider's bounds centre is used when there is one, otherwise the transform's
            // position.
            Vector3 world = collider != null ? collider.bounds.center : go.transform.position;
            Vector3 screen = camera.WorldToScreenPoint(world);
            return new Vector3(screen.x, screen.y, 0);   // a pointer's screen position has z 0
        }

        static void Pointer(Vector3 position, TouchPhase phase)
        {
            // A touch platform gets the phase itself. Any other platform gets a pointer that stays
            // down for every phase but Ended.
            if (TouchPlatform)
                Engine.SetTouch(position, phase);
            else
                Engine.SetPointer(position, phase != TouchPhase.Ended);
            Engine.Step();
            // Every call steps one frame, and a lifted touch costs one frame more.
            if (TouchPlatform && phase == TouchPhase.Ended)
            {
                // One frame without the touch, so that a lifted finger is seen before the next one lands.
                Engine.EndTouch();
                Engine.Step();
            }
        }

        void Tap(string path)
        {
            // Both phases use the same screen point, so a tap costs two pointer frames, and three
            // on a touch platform.
            Vector3 p = ScreenPoint(path);
            Pointer(p, TouchPhase.Began);
            Pointer(p, TouchPhase.Ended);
        }

        /// <summary>
        /// Each leg of a drag is cut into this many moves at fractions 0.2, 0.4, up to 1.0 of the
        /// leg, so the last move of a leg lands exactly on the next object.
        /// </summary>
        const int DragSteps = 5;

        void Drag(string rest)
        {
            // Every path is resolved before the pointer goes down, so an unknown object throws
            // before any input is sent. Three objects give one Began, ten Moved and one Ended.
            List<Vector3> points = Words(rest).Select(ScreenPoint).ToList();
            if (points.Count < 2)
                throw new CommandException("drag needs two objects or more");
            Pointer(points[0], TouchPhase.Began);
            for (int i = 1; i < points.Count; i++)
                for (int s = 1; s <= DragSteps; s++)
                    Pointer(Vector3.Lerp(points[i - 1], points[i], (float)s / DragSteps), TouchPhase.Moved);
            Pointer(points[points.Count - 1], TouchPhase.Ended);
        }

        // ---- add ----

        /// <summary>
        /// add COMPONENT [PATH] [field=value …]: the component is put on a new object named after it, or
        /// on the object at PATH, as a scene file's object: its fields set, then Awake, with the
        /// references left unset filled as at scene load. A field of a struct field is named
        /// field.inner. A value is a number, text, enum name, x,y[,z],
        /// an object's path (GameObject or component fields), an asset's name (a blank one) or a
        /// comma-separated list of those.
        /// </summary>
        void Add(string rest)
        {
            List<string> words = Words(rest);
            if (words.Count == 0)
                throw new CommandException("add needs a component name");
            // The type is the first non-abstract MonoBehaviour with that simple name in
            // AppManager's assembly. Its namespace is not checked.
            System.Type type = typeof(AppManager).Assembly.GetTypes()
                .FirstOrDefault(t => t.Name == words[0] && typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract);
            if (type == null)
                throw new CommandException("no MonoBehaviour " + words[0]);
            // A second word without "=" is taken as the target path. Otherwise every word after
            // the name is an assignment and a new object is made.
            GameObject target = words.Count > 1 && !words[1].Contains("=") ? Find(words[1]) : null;

            var values = new List<KeyValuePair<List<FieldInfo>, object>>();
            foreach (string assignment in words.Skip(target != null ? 2 : 1))
            {
                int eq = assignment.IndexOf('=');
                // eq <= 0 rejects both a word with no "=" and one that starts with it, such as
                // "=5".
                if (eq <= 0)
                    throw new CommandException("expected field=value: " + assignment);
                var path = new List<FieldInfo>();
                System.Type owner = type;
                // Each dotted name is looked up on the type of the field before it. For example,
                // offset.x=2 finds offset on the component, then x on offset's type, and 2 is
                // parsed as that field's type.
                foreach (string name in assignment.Substring(0, eq).Split('.'))
                {
                    FieldInfo field = owner.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    if (field == null)
                        throw new CommandException(owner.Name + " has no field " + name);
                    path.Add(field);
                    owner = field.FieldType;
                }
                // All values are parsed before anything is created, so a bad value throws with the
                // scene unchanged.
                values.Add(new KeyValuePair<List<FieldInfo>, object>(path, Parse(assignment.Substring(eq + 1), owner)));
            }
            Component component = null;
            // component is read after AddToScene returns, so this code needs AddToScene to have
            // run the action by then.
            Engine.AddToScene(() =>
            {
                component = (target ?? new GameObject(type.Name)).AddComponent(type);
                foreach (KeyValuePair<List<FieldInfo>, object> value in values)
                    Set(component, value.Key, 0, value.Value);
            });
            added.Add(component.gameObject);
            // The object is recorded in added so that screen prints its rotation, scale and drawn
            // counts.
            Engine.Step();
        }

        // A struct field is read as a boxed copy, changed, and written back.
        static void Set(object target, List<FieldInfo> path, int i, object value)
        {
            // For a path a.b, GetValue returns a boxed copy of a, the recursion sets b inside that
            // box, and the box is then written back to a. Without the write-back, the change would
            // stay in the copy.
            if (i < path.Count - 1)
            {
                object inner = path[i].GetValue(target);
                Set(inner, path, i + 1, value);
                value = inner;
            }
            path[i].SetValue(target, value);
        }

        /// <summary>
        /// The value is parsed according to the field's type. Unlisted types throw a
        /// CommandException, and a malformed number or bool throws the parser's own exception.
        /// </summary>
        static object Parse(string value, System.Type type)
        {
            if (type == typeof(string)) return value;
            if (type == typeof(int)) return int.Parse(value, Inv);
            if (type == typeof(float)) return float.Parse(value, Inv);
            if (type == typeof(bool)) return bool.Parse(value);
            if (type.IsEnum) return Enum.Parse(type, value);
            if (type == typeof(Vector3) || type == typeof(Vector2))
            {
                float[] f = value.Split(',').Select(s => float.Parse(s, Inv)).ToArray();
                // "1,2" gives (1, 2, 0). For a Vector2, z is dropped.
                var v = new Vector3(f[0], f[1], f.Length > 2 ? f[2] : 0);
                return type == typeof(Vector2) ? (object)(Vector2)v : v;
            }
            if (type == typeof(GameObject)) return Find(value);
            if (typeof(Component).IsAssignableFrom(type))
            {
                Component c = Find(value).GetComponent(type);
                if (c == null)
                    throw new CommandException(value + " has no " + type.Name);
                return c;
            }
            // An asset is a new, blank instance made with its parameterless constructor and given
            // only the name.
            if (typeof(UnityEngine.Object).IsAssignableFrom(type) && type.GetConstructor(System.Type.EmptyTypes) != null)
            {
                var asset = (UnityEngine.Object)Activator.CreateInstance(type);
                asset.name = value;
                return asset;
            }
            System.Type element = type.IsArray ? type.GetElementType()
                : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
            if (element != null)
            {
                // List items are split at commas and each is parsed as the element type. For
                // example, an int[] field with 1,2,3 gets three elements.
                string[] parts = value.Split(',');
                Array array = Array.CreateInstance(element, parts.Length);
                for (int i = 0; i < parts.Length; i++)
                    array.SetValue(Parse(parts[i], element), i);
                // A List is built with the constructor that copies from the typed array.
                return type.IsArray ? array : Activator.CreateInstance(type, array);
            }
            throw new CommandException("cannot set a field of type " + type.Name);
        }

        // ---- paths ----

        static IEnumerable<Transform> Children(Transform t)
        {
            var list = new List<Transform>();
            // Children are copied into a list in index order.
            for (int i = 0; i < t.childCount; i++)
                list.Add(t.GetChild(i));
            return list;
        }

        static void Collect(Transform t, string path, List<KeyValuePair<string, GameObject>> all)
        {
            // Each object is recorded with the same "/"-joined path that Print shows.
            all.Add(new KeyValuePair<string, GameObject>(path, t.gameObject));
            foreach (Transform child in Children(t))
                Collect(child, path + "/" + child.name, all);
        }

        /// <summary>
        /// The object with that full path, or else the one whose path ends with it; when several
        /// match, the active ones are preferred.
        /// </summary>
        public static GameObject Find(string path)
        {
            path = Unquote(path);
            var all = new List<KeyValuePair<string, GameObject>>();
            // Every object under every root is collected, inactive ones included.
            foreach (GameObject root in Engine.Roots.ToList())
                Collect(root.transform, root.name, all);

            // An exact full path wins. Only when there is none is the path matched as a suffix.
            var matches = all.Where(p => p.Key == path).ToList();
            if (matches.Count == 0)
                matches = all.Where(p => p.Key.EndsWith("/" + path)).ToList();
            // Inactive matches are dropped only when at least one match is active. Two inactive
            // matches still count as ambiguous.
            if (matches.Count > 1 && matches.Any(p => p.Value.activeInHierarchy))
                matches = matches.Where(p => p.Value.activeInHierarchy).ToList();
            if (matches.Count == 0)
                throw new CommandException("no object " + path);
            if (matches.Count > 1)
                throw new CommandException(path + " is ambiguous: " + string.Join(", ", matches.Select(p => p.Key)));
            return matches[0].Value;
        }

        // ---- words ----

        static string FirstWord(string line, out string rest)
        {
            line = line.Trim();
            int end;
            if (line.StartsWith("\""))
            {
                // A first word in quotes runs to the closing quote. Without a closing quote, it
                // takes the whole line. For example, "My Button" hi gives My Button and hi.
                end = line.IndexOf('"', 1);
                end = end < 0 ? line.Length : end + 1;
            }
            else
            {
                end = line.IndexOf(' ');
                if (end < 0) end = line.Length;
            }
            rest = line.Substring(end).Trim();
            // Unquote removes the quotes only when both ends have one.
            return Unquote(line.Substring(0, end));
        }

        /// <summary>Space-separated words; a word may be in double quotes (also after name=).</summary>
        static List<string> Words(string s)
        {
            var words = new List<string>();
            var word = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char c in s)
            {
                // Quote marks are dropped wherever they appear and switch spaces between
                // separating and literal. For example, name="a b" x=1 gives the words name=a b and
                // x=1.
                if (c == '"') { quoted = !quoted; any = true; }
                else if (c == ' ' && !quoted)
                {
                    // Runs of spaces produce no empty words, but "" sets any and becomes an empty
                    // word.
                    if (any) words.Add(word.ToString());
                    word.Clear();
                    any = false;
                }
                else { word.Append(c); any = true; }
            }
            if (any) words.Add(word.ToString());
            return words;
        }

        static string Unquote(string s)
        {
            s = s.Trim();
            // Quotes are removed only when they are at both ends and the string has at least two
            // characters. "a" stays as it is, and "" becomes empty.
            return s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s;
        }
    }
}
