// Part of the player (the engine's part of starting the game): the TMT (Trails) game scene.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Player.Scenes
{
    /// <summary>
    /// The main camera, the frame-time counter tagged PerfTracker, TMTGame with its line drawing
    /// (DrawLine2) and start marker, and NodeSequence with the node prefab and the two TMTLevels
    /// sets (4:3 and 16:9) read from Resources/TMTLevels. The nodes come in (USHER_INTRO to
    /// USHER_DONE) and out (USHER_OUTRO).
    /// </summary>
    public static class TMT
    {
        public static void Build()
        {
            UnityEngine.Camera camera = Ui.Camera("Main Camera", "MainCamera");
            camera.transform.position = new Vector3(0, 0, -10);
            Ui.Object(null, "PerfTracker", "PerfTracker").AddComponent<PerformanceTracker>();

            NodeSequence nodes = Ui.Add<NodeSequence>(null, "NodeSequence");
            nodes.refCamera = camera;
            SetPrefab(nodes, Node());
            Dictionary<string, TMTLevels> levels = Levels();
            nodes.levelStorage = levels["4:3"];
            nodes.levelStorage16x9 = levels["16:9"];

            TMTGame game = Ui.Add<TMTGame>(null, "TMTGame");
            game.refCamera = camera;
            game.nodeSequenceGameObject = nodes.gameObject;
            game.lineDrawing = Ui.Add<DrawLine2>(game.transform, "LineDrawing");
            game.refStart = Ui.Object(game.transform, "Start");
            game.refStart.AddComponent<Animation>();
            game.audioCorrect = new[] { new AudioClip { name = "audioCorrect" } };
        }

        static void SetPrefab(NodeSequence nodes, GameObject prefab)
        {
            typeof(NodeSequence).GetField("prefab", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(nodes, prefab);
        }

        /// <summary>A node: its label, a collider for the ray casts, and the animator with the usher states.</summary>
        static GameObject Node()
        {
            DiscNodeController c = Ui.DiscNode("Node", 0.5f);
            c.refTextMesh = c.gameObject.AddComponent<TextMesh>();
            return c.gameObject;
        }

        /// <summary>
        /// Resources/TMTLevels: a line "4:3" or "16:9" starts a set; each line after it is a layout of
        /// 18 node positions "x,y" separated by spaces.
        /// </summary>
        static Dictionary<string, TMTLevels> Levels()
        {
            var sets = new Dictionary<string, TMTLevels>();
            TMTLevels set = null;
            int count = 0;
            foreach (string line in Resources.Load<TextAsset>("TMTLevels").text.Split('\n'))
            {
                string[] words = line.Trim().Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                    continue;
                if (words[0].Contains(":"))
                {
                    set = sets[words[0]] = ScriptableObject.CreateInstance<TMTLevels>();
                    count = 0;
                    continue;
                }
                var level = new TMTLevel();
                for (int i = 0; i < words.Length; i++)
                {
                    string[] xy = words[i].Split(',');
                    level.positions[i] = new Vector3(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture), 0);
                }
                set.levels[count++] = level;
            }
            return sets;
        }
    }
}
