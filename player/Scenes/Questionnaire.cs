// Part of the player (the engine's part of starting the game): the Questionnaire scene.
using UnityEngine;
using UnityEngine.UI;

namespace Player.Scenes
{
    /// <summary>
    /// Both layouts (CanvasSTD and CanvasPhone), each with its QuestionnaireManager, which removes the
    /// one not in use: the intro with its OK button, the header and five questions, the five answer
    /// buttons (SubmitAnswer 0 to 4) and the outro with its OK button, each with the Animator whose
    /// "On" bool the manager sets: its On and Off states show and hide the element's CanvasGroup, as
    /// their clips do. Only the intro and its OK are shown at first. The scroll bar and the intro
    /// frame are left to the engine.
    /// </summary>
    public static class Questionnaire
    {
        public static void Build()
        {
            foreach (string layout in new[] { "STD", "Phone" })
            {
                Transform canvas = Ui.Canvas("Canvas" + layout);
                QuestionnaireManager q = canvas.gameObject.AddComponent<QuestionnaireManager>();

                q.qName = Ui.Text(canvas, "Title", "");

                q.introAnimator = Animated(Ui.Object(canvas, "Intro"), true);
                q.introBlurb = Ui.Text(q.introAnimator.transform, "Blurb", "");
                q.introButton = Animated(Ui.Button(canvas, "IntroButton", "", q.IncrementStage).gameObject, true).GetComponent<RectTransform>();
                q.introButtonText = q.introButton.GetComponentInChildren<Text>();

                q.questionTexts.Add(Ui.Text(canvas, "Header", ""));
                for (int i = 1; i <= 5; i++)
                    q.questionTexts.Add(Ui.Text(canvas, "Question" + i, ""));
                foreach (Text text in q.questionTexts)
                    Animated(text.gameObject, false);

                for (int i = 0; i <= 4; i++)
                {
                    int answer = i;
                    Button button = Ui.Button(canvas, "Answer" + i, "", () => q.SubmitAnswer(answer));
                    q.questionButtons.Add(Animated(button.gameObject, false).GetComponent<RectTransform>());
                    q.answerTexts.Add(button.GetComponentInChildren<Text>());
                }

                q.outroBlurb = Ui.Text(canvas, "Outro", "");
                Animated(q.outroBlurb.gameObject, false);
                q.outroButton = Animated(Ui.Button(canvas, "OutroButton", "", q.IncrementStage).gameObject, false).GetComponent<RectTransform>();
                q.outroButtonText = q.outroButton.GetComponentInChildren<Text>();
            }
        }

        static Animator Animated(GameObject go, bool on)
        {
            go.AddComponent<CanvasGroup>();
            Animator animator = go.AddComponent<Animator>();
            animator.SetDefaultState(on ? "On" : "Off");
            animator.AddTransition("On", "On");
            animator.AddTransition("On", "Off", whenFalse: true);
            animator.SetStateAlpha("On", 1);
            animator.SetStateAlpha("Off", 0);
            return animator;
        }
    }
}
