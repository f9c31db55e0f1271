// Part of the player (the engine's part of starting the game): the DSST (Code Breaker) game scene.
using UnityEngine;

namespace Player.Scenes
{
    /// <summary>
    /// DSSGame (with the LineRenderer its RenderLines draws with) and what it reads: the camera,
    /// refStart (where the item to code stops; DSSGame hides it, so refUI/Marker shows the spot), the
    /// button row, the caption (the key's symbols; its digits are on refCaptionBg), refUI with the
    /// Animation played at the end, the PerfTracker, and the disc node prefab. Nodes are named by the
    /// code: digits in the chain, symbol codes in the caption, the buttons and the solved items.
    /// </summary>
    public static class DSST
    {
        static readonly Vector3 StartPosition = new Vector3(-4.44f, 0.8f, 0);
        static readonly Vector3 Caption = new Vector3(0, 3.3f, 0);
        static readonly Vector3 Buttons = new Vector3(0, -3.8f, 0);

        public static void Build()
        {
            UnityEngine.Camera camera = Ui.Camera("Main Camera", "MainCamera");
            camera.transform.position = new Vector3(0, 0, -10);

            Ui.Object(null, "PerfTracker", "PerfTracker").AddComponent<PerformanceTracker>();

            GameObject refStart = Ui.Object(null, "refStart");
            refStart.transform.position = StartPosition;
            GameObject refCaption = Ui.Object(null, "refCaption");
            refCaption.transform.position = Caption;
            GameObject refButtons = Ui.Object(null, "refButtons");
            refButtons.transform.position = Buttons;

            // The key's digits over the caption symbols, at DSSGame's caption positions (spacing 1.28).
            GameObject refCaptionBg = Ui.Object(null, "refCaptionBg");
            refCaptionBg.transform.position = Caption;
            for (int i = 0; i < 6; i++)
            {
                GameObject digit = Ui.Object(refCaptionBg.transform, "Digit" + (i + 1));
                digit.transform.localPosition = new Vector3((i - 2.5f) * 1.28f, 0.9f, 0);
                digit.AddComponent<TextMesh>().text = (i + 1).ToString();
            }

            GameObject refUI = Ui.Object(null, "refUI");
            refUI.AddComponent<Animation>();
            GameObject marker = Ui.Object(refUI.transform, "Marker");
            marker.transform.position = StartPosition;
            marker.AddComponent<SpriteRenderer>().sprite = new Sprite { name = "Marker" };

            GameObject go = Ui.Object(null, "DSSGame");
            go.AddComponent<LineRenderer>();
            DSSGame game = go.AddComponent<DSSGame>();
            game.refCamera = camera;
            game.refStart = refStart;
            game.refCaption = refCaption;
            game.refCaptionBg = refCaptionBg;
            game.refButtons = refButtons;
            game.refUI = refUI;
            game.prefab = DiscNode();
            game.audioCorrect = new[] { new AudioClip { name = "audioCorrect" } };
        }

        /// <summary>
        /// The disc node: the usher states that the intro and outro wait for, a collider for the
        /// buttons' ray casts, the Rigidbody the chain's nodes wander with, the TextMesh of the
        /// digits, and the symbol, drop shadow and overlay objects DiscNodeController shows.
        /// </summary>
        static GameObject DiscNode()
        {
            DiscNodeController c = Ui.DiscNode("DiscNode", 1f);
            c.gameObject.AddComponent<Rigidbody>();
            c.gameObject.AddComponent<TextMesh>();
            Ui.DiscParts(c);
            return c.gameObject;
        }
    }
}
