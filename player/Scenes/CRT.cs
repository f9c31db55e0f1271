// Part of the player (the engine's part of starting the game): the CRT game scene.
using UnityEngine;

namespace Player.Scenes
{
    /// <summary>
    /// The main camera, the frame-time counter tagged PerfTracker, and CRTGame with the left and
    /// right buttons (colliders), the divider and the two arrows. The buttons and the divider come in
    /// (USHER_INTRO to USHER_DONE) and out (USHER_OUTRO).
    /// </summary>
    public static class CRT
    {
        public static void Build()
        {
            UnityEngine.Camera camera = Ui.Camera("Main Camera", "MainCamera");
            camera.transform.position = new Vector3(0, 0, -10);
            Ui.Object(null, "PerfTracker", "PerfTracker").AddComponent<PerformanceTracker>();

            GameObject go = Ui.Object(null, "CRTGame");
            CRTGame game = go.AddComponent<CRTGame>();
            game.refCamera = camera;
            game.trialDistanceFromCenter = 2f;
            game.buttonDistanceFromMargin = 2f;
            game.buttonLeft = Button(go.transform, "ButtonLeft", -3f);
            game.buttonRight = Button(go.transform, "ButtonRight", -3f);
            game.dividerLine = Usher(Sprite(go.transform, "DividerLine", "Divider"));
            game.pointingLeft = Sprite(go.transform, "PointingLeft", "ArrowLeft");
            game.pointingRight = Sprite(go.transform, "PointingRight", "ArrowRight");

            game.audioCorrect = new[] { Clip("correct") };
            game.audioIncorrect = Clip("incorrect");
            game.audioIntro = Clip("intro");
            game.audioOutro = Clip("outro");
            game.audioStart = Clip("start");
        }

        static GameObject Button(Transform parent, string name, float y)
        {
            GameObject go = Usher(Sprite(parent, name, name));
            go.transform.localPosition = new Vector3(0, y, 0);
            go.transform.localScale = new Vector3(2, 2, 1);
            go.AddComponent<BoxCollider>();
            return go;
        }

        static GameObject Sprite(Transform parent, string name, string sprite)
        {
            GameObject go = Ui.Object(parent, name);
            go.AddComponent<SpriteRenderer>().sprite = new UnityEngine.Sprite { name = sprite };
            return go;
        }

        static GameObject Usher(GameObject go)
        {
            Animator animator = go.AddComponent<Animator>();
            animator.AddTransition("USHER_INTRO", "USHER.USHER_INTRO", 0.5f, "USHER.USHER_DONE");
            animator.AddTransition("USHER_OUTRO", "USHER.USHER_OUTRO", 0.5f);
            return go;
        }

        static AudioClip Clip(string name)
        {
            return new AudioClip { name = name };
        }
    }
}
