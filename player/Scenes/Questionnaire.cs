// Part of the player (the engine's part of starting the game): the Questionnaire scene.
using UnityEngine;
using UnityEngine.UI;

namespace Player.Scenes
{
    /// <summary>
    /// Both layouts (CanvasSTD and CanvasPhone), each with its QuestionnaireManager, which removes the
    /// one not in use: the intro with its OK button, the header and five questions, the five answer
    /// buttons (SubmitAnswer 0 to 4) and the outro with its OK button, each with the Animator whose
    /// "On" bool the manager sets. The scroll bar and the intro frame are left to the engine.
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

                q.introAnimator = Ui.Object(canvas, "Intro").AddComponent<Animator>();
                q.introBlurb = Ui.Text(q.introAnimator.transform, "Blurb", "");
                q.introButton = Animated(Ui.Button(canvas, "IntroButton", "", q.IncrementStage).gameObject);
                q.introButtonText = q.introButton.GetComponentInChildren<Text>();

                q.questionTexts.Add(Ui.Text(canvas, "Header", ""));
                for (int i = 1; i <= 5; i++)
                    q.questionTexts.Add(Ui.Text(canvas, "Question" + i, ""));
                foreach (Text text in q.questionTexts)
                    text.gameObject.AddComponent<Animator>();

                for (int i = 0; i <= 4; i++)
                {
                    int answer = i;
                    Button button = Ui.Button(canvas, "Answer" + i, "", () => q.SubmitAnswer(answer));
                    q.questionButtons.Add(Animated(button.gameObject));
                    q.answerTexts.Add(button.GetComponentInChildren<Text>());
                }

                q.outroBlurb = Ui.Text(canvas, "Outro", "");
                q.outroBlurb.gameObject.AddComponent<Animator>();
                q.outroButton = Animated(Ui.Button(canvas, "OutroButton", "", q.IncrementStage).gameObject);
                q.outroButtonText = q.outroButton.GetComponentInChildren<Text>();
            }
        }

        static RectTransform Animated(GameObject go)
        {
            go.AddComponent<Animator>();
            return go.GetComponent<RectTransform>();
        }
    }
}
