// Part of the player (the engine's part of starting the game): the NBack (Symbol Check) game scene.
using UnityEngine;
using UnityEngine.UI;

namespace Player.Scenes
{
    /// <summary>
    /// TBTGame on the row object its nodes slide in, the input area where the probed node stops,
    /// the button row, the refDisplayTimer canvas, the PerfTracker object, the camera, and the
    /// disc prefab that the game clones for its nodes and five buttons.
    /// </summary>
    public static class NBack
    {
        public static void Build()
        {
            UnityEngine.Camera camera = Ui.Camera("Main Camera", "MainCamera");
            camera.transform.position = new Vector3(0f, 0f, -10f);

            Ui.Object(null, "PerfTracker", "PerfTracker").AddComponent<PerformanceTracker>();

            // The probed node stops here; the renderer only shows the spot on the screen.
            GameObject inputArea = Ui.Object(null, "InputArea");
            inputArea.transform.position = new Vector3(0f, 1.5f, 0f);
            inputArea.AddComponent<SpriteRenderer>();

            GameObject buttons = Ui.Object(null, "Buttons");
            buttons.transform.position = new Vector3(0f, -3f, 0f);

            // The timer follows the probed node; the renderer only shows it on the screen.
            Transform timer = Ui.Canvas("refDisplayTimer");
            timer.gameObject.AddComponent<SpriteRenderer>();
            Ui.Add<Image>(timer, "Timer");

            TBTGame game = Ui.Object(null, "TBTGame").AddComponent<TBTGame>();
            game.refCamera = camera;
            game.refInputArea = inputArea;
            game.refButtons = buttons;
            game.refDisplayTimer = timer.GetComponent<Canvas>();
            game.prefab = DiscNode();
            game.audioCorrect = new[] { new AudioClip { name = "audioCorrect" } };
        }

        /// <summary>
        /// A disc: animator with the usher states the intro and outro wait for, the controller with
        /// its drop shadow, symbol and overlay children, and a collider for the button raycasts.
        /// </summary>
        static GameObject DiscNode()
        {
            DiscNodeController c = Ui.DiscNode("DiscNode", 0.5f);
            c.GetComponent<Animator>().AddTransition("USHER_DONE", "USHER.USHER_DONE");
            Ui.DiscParts(c);
            return c.gameObject;
        }
    }
}
