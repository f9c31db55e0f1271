// Part of the player (the engine's part of starting the game): the InstructionsScene (game splash screens and tutorials).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Player.Scenes
{
    /// <summary>
    /// The canvas in use (CanvasSTD, or CanvasPhone with phone visuals) with the InstructionsManager,
    /// QuitPopup, the splash screens Splash&lt;Game&gt; with their quit, play
    /// and instructions buttons, and the tutorial screens Tutorial&lt;Game&gt; (IntructionsScreen pages,
    /// PrevButton and NextButton). The NBack, DSST and TMT tutorial pages are filled by the
    /// FillTutorial methods in the files beside this one; the manager is on the screen's parent.
    /// </summary>
    public static partial class InstructionsScene
    {
        static partial void FillTutorialNBack(GameObject screen, List<GameObject> pages);
        static partial void FillTutorialDSST(GameObject screen, List<GameObject> pages);
        static partial void FillTutorialTMT(GameObject screen, List<GameObject> pages);

        public static void Build()
        {
            Transform canvas = Ui.Canvas(AppManager.UsePhoneVisuals ? "CanvasPhone" : "CanvasSTD");
            InstructionsManager m = canvas.gameObject.AddComponent<InstructionsManager>();
            QuitPopup quit = canvas.gameObject.AddComponent<QuitPopup>();

            Splash<CRTSplash>(m, quit, canvas, "CRT", out m.quitCRT, out m.playCRT, out m.instructionsCRT);
            Splash<TBTSplash>(m, quit, canvas, "NBack", out m.quitNBack, out m.playNBack, out m.instructionsNBack);
            Splash<DSSSplash>(m, quit, canvas, "DSST", out m.quitDSST, out m.playDSST, out m.instructionsDSST);
            Splash<TMTSplash>(m, quit, canvas, "TMT", out m.quitTMT, out m.playTMT, out m.instructionsTMT);

            GameObject screen;
            List<GameObject> pages;

            Tutorial(m, canvas, "CRT", out screen, out pages);
            TutorialCRT(m, screen, pages);
            EndTutorial(screen, pages);

            Tutorial(m, canvas, "NBack", out screen, out pages);
            FillTutorialNBack(screen, pages);
            EndTutorial(screen, pages);

            Tutorial(m, canvas, "DSST", out screen, out pages);
            FillTutorialDSST(screen, pages);
            EndTutorial(screen, pages);

            Tutorial(m, canvas, "TMT", out screen, out pages);
            FillTutorialTMT(screen, pages);
            EndTutorial(screen, pages);
        }

        /// <summary>
        /// The splash screen: the splash script's labels (mainMenu, tutorial and readyToPlay are the
        /// labels of the quit, instructions and play buttons).
        /// </summary>
        static void Splash<T>(InstructionsManager m, QuitPopup quit, Transform canvas, string game,
            out RectTransform quitButton, out RectTransform playButton, out RectTransform instructionsButton) where T : Component
        {
            Transform screen = Ui.Screen(canvas, "Splash" + game);
            m.screens.Add(screen.GetComponent<MenuScreenAnimController>());
            T splash = screen.gameObject.AddComponent<T>();
            Set(splash, "gameName", Ui.Text(screen, "GameName", ""));
            Set(splash, "trialsInfo", Ui.Text(screen, "TrialsInfo", ""));
            Set(splash, "bottomBlurb", Ui.Text(screen, "BottomBlurb", ""));
            Button b = Ui.Button(screen, "QuitButton", "", quit.Quit);
            Set(splash, "mainMenu", b.GetComponentInChildren<Text>());
            quitButton = b.GetComponent<RectTransform>();
            b = Ui.Button(screen, "InstructionsButton", "", m.InstructionsClick);
            b.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -200);
            Set(splash, "tutorial", b.GetComponentInChildren<Text>());
            instructionsButton = b.GetComponent<RectTransform>();
            b = Ui.Button(screen, "PlayButton", "", m.PlayClick);
            b.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -350);
            Set(splash, "readyToPlay", b.GetComponentInChildren<Text>());
            playButton = b.GetComponent<RectTransform>();
        }

        static void Set(Component splash, string field, Text text)
        {
            splash.GetType().GetField(field).SetValue(splash, text);
        }

        static void Tutorial(InstructionsManager m, Transform canvas, string game, out GameObject screen, out List<GameObject> pages)
        {
            Transform t = Ui.Screen(canvas, "Tutorial" + game);
            m.screens.Add(t.GetComponent<MenuScreenAnimController>());
            screen = t.gameObject;
            pages = screen.AddComponent<IntructionsScreen>().stageElements;
        }

        /// <summary>One plain page when no one filled the tutorial; then the back and next buttons.</summary>
        static void EndTutorial(GameObject screen, List<GameObject> pages)
        {
            if (pages.Count == 0)
                pages.Add(Ui.Object(screen.transform, "Page1"));
            IntructionsScreen s = screen.GetComponent<IntructionsScreen>();
            Button prev = Ui.Button(screen.transform, "PrevButton", "", s.PrevButtonPress);
            s.prev = prev.GetComponentInChildren<Text>();
            Button next = Ui.Button(screen.transform, "NextButton", "", s.NextButtonPress);
            s.next = next.GetComponentInChildren<Text>();
        }

        /// <summary>
        /// Three pages: the game (CRT1, the text CRTTutorialScript widens for Arabic), the buttons
        /// (CRT2), the timing (CRT3A/B); Touch and KBM variants side by side.
        /// </summary>
        static void TutorialCRT(InstructionsManager m, GameObject screen, List<GameObject> pages)
        {
            GameObject page = Ui.Object(screen.transform, "Page1");
            m.CRT1 = Ui.Text(page.transform, "CRT1", "");
            page.AddComponent<CRTTutorialScript>().slideOneTextRect = m.CRT1.rectTransform;
            pages.Add(page);

            page = Ui.Object(screen.transform, "Page2");
            m.CRT2Touch = Ui.Text(page.transform, "CRT2Touch", "");
            m.CRT2KBM = Ui.Text(page.transform, "CRT2KBM", "");
            pages.Add(page);

            page = Ui.Object(screen.transform, "Page3");
            m.CRT3ATouch = Ui.Text(page.transform, "CRT3ATouch", "");
            m.CRT3AKBM = Ui.Text(page.transform, "CRT3AKBM", "");
            m.CRT3BTouch = Ui.Text(page.transform, "CRT3BTouch", "");
            m.CRT3BKBM = Ui.Text(page.transform, "CRT3BKBM", "");
            pages.Add(page);
        }
    }
}
