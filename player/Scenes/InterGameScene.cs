// Part of the player (the engine's part of starting the game): the inter-game scene, InterGameScene (partner and research variants).
using UnityEngine;
using UnityEngine.UI;

namespace Player.Scenes
{
    /// <summary>
    /// The screen that InterGameScene turns on: the game info panel (the results panel at stage 5)
    /// with its border and the five test icons q, c, n, d, t, each with its result text; the
    /// submission text, the end button (InterGameScene.End) and the resending indicator.
    /// </summary>
    public static class InterGameScene
    {
        public static void Build()
        {
            Transform canvas = Ui.Canvas("Canvas");
            Transform screen = Ui.Screen(canvas, "InterGameScreen");
            global::InterGameScene s = canvas.gameObject.AddComponent<global::InterGameScene>();
            s.screen = screen.GetComponent<MenuScreenAnimController>();

            s.gameInfoPanel = Ui.Object(screen, "GameInfoPanel").AddComponent<RectTransform>();
            s.border = Ui.Add<Image>(s.gameInfoPanel, "Border");
            s.qText = Icon(s.gameInfoPanel, "Questionnaire", out s.q);
            s.cText = Icon(s.gameInfoPanel, "CRT", out s.c);
            s.nText = Icon(s.gameInfoPanel, "NBack", out s.n);
            s.dText = Icon(s.gameInfoPanel, "DSST", out s.d);
            s.tText = Icon(s.gameInfoPanel, "TMT", out s.t);

            s.submissionEnd = Ui.Text(screen, "SubmissionEnd", "");
            s.endButton = Ui.Button(screen, "EndButton", "End Test", s.End);
            s.endButtonText = s.endButton.GetComponentInChildren<Text>();
            s.resendingIndicator = Ui.Text(screen, "ResendingIndicator", "Resending").gameObject;
        }

        static Text Icon(Transform panel, string name, out RectTransform icon)
        {
            icon = Ui.Add<Image>(panel, name).rectTransform;
            return Ui.Text(icon, "Result", "");
        }
    }
}
