/*
 * Drives a questionnaire screen through a single stage counter, advanced by IncrementStage either
 * directly or through SubmitAnswer. Start shows the intro and creates the storage record. Each
 * SubmitAnswer call records the chosen answer under the current stage number and then advances,
 * which toggles the "On" parameter of the relevant animators and moves the scroll bar. Answers are
 * accepted only up to stage 5. Stage 6 hides the questions and shows the outro, and stage 7 stamps
 * the completion time and hands the record to AppManager.GameOver. Awake removes whichever phone
 * or standard canvas does not match the current visual mode and fills the labels from localized
 * strings.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class QuestionnaireManager : MonoBehaviour
{
    public List<RectTransform> questionButtons = new List<RectTransform>();
    public List<Text> questionTexts = new List<Text>();
    public List<Text> answerTexts = new List<Text>();

    public Scrollbar scrollBar;

    public Animator introAnimator;
    public Animator introFrameAnimator;

    public Text qName;
    public Text introBlurb;
    public Text introButtonText;
    public Text outroBlurb;
    public Text outroButtonText;

    public RectTransform introButton;
    public RectTransform outroButton;

    /// <summary>
    /// 0 is the intro, 1 to 5 are question stages, 6 is the outro and 7 finishes; values above 7
    /// match no branch in IncrementStage.
    /// </summary>
    private int stage = 0;

    /// <summary>
    /// Created in Start, so SubmitAnswer and the stage 7 branch rely on Start having run first.
    /// </summary>
    private QuestionaireStorage storage;

    public void SubmitAnswer(int answer)
    {
        // Ignores answers after stage 5, so a late click cannot add a trial or advance past the
        // outro.
        if (stage > 5)
        {
            return;
        }

        var newAnswer = new QuestionaireStorage.QuestionStorage();
        // TrialNumber is the stage before incrementing, so an answer given at stage 1 is stored as
        // trial 1.
        newAnswer.TrialNumber = stage;
        // Button indices 0 to 4 map in order to Never, Rarely, Sometimes, Often and VeryOften; any
        // other value is stored as NotAnswered.
        if (answer == 0)
        {
            newAnswer.Id = QuestionaireStorage.AnswerId.Never;
        }
        else if (answer == 1)
        {
            newAnswer.Id = QuestionaireStorage.AnswerId.Rarely;
        }
        else if (answer == 2)
        {
            newAnswer.Id = QuestionaireStorage.AnswerId.Sometimes;
        }
        else if (answer == 3)
        {
            newAnswer.Id = QuestionaireStorage.AnswerId.Often;
        }
        else if (answer == 4)
        {
            newAnswer.Id = QuestionaireStorage.AnswerId.VeryOften;
        }
        else //Default case, should never happen
        {
            newAnswer.Id = QuestionaireStorage.AnswerId.NotAnswered;
        }

        storage.Trials.Add(newAnswer);

        IncrementStage();
    }

    public void IncrementStage()
    {
        ++stage;

        // Starting at 1 leaves questionTexts[0] alone; it is switched separately at stages 1 and
        // 6. Only the text whose index equals the new stage is turned on, so stage 3 turns on
        // questionTexts[3] and turns off every other text from index 1 upward.
        for (var i = 1; i < questionTexts.Count; ++i)
        {
            if (i == stage)
            {
                questionTexts[i].GetComponent<Animator>().SetBool("On", true);
            }
            else
            {
                questionTexts[i].GetComponent<Animator>().SetBool("On", false);
            }
        }

        if (stage == 1)
        {
            for (int i = 0; i < questionButtons.Count; ++i)
            {
                questionButtons[i].GetComponent<Animator>().SetBool("On", true);
            }

            introButton.GetComponent<Animator>().SetBool("On", false);

            questionTexts[0].GetComponent<Animator>().SetBool("On", true);

            introAnimator.SetBool("On", false);

            if (introFrameAnimator != null)
                introFrameAnimator.SetBool("On", false);
        }
        else if (stage == 2)
        {
            // Stages 2 to 5 step the scroll bar in quarters, from 0.25 up to 1.
            scrollBar.value = 0.25f;
        }
        else if (stage == 3)
        {
            scrollBar.value = 0.5f;
        }
        else if (stage == 4)
        {
            scrollBar.value = 0.75f;
        }
        else if (stage == 5)
        {
            scrollBar.value = 1;
        }
        else if (stage == 6)
        {
            for (int i = 0; i < questionButtons.Count; ++i)
            {
                questionButtons[i].GetComponent<Animator>().SetBool("On", false);
            }

            questionTexts[0].GetComponent<Animator>().SetBool("On", false);

            outroButton.GetComponent<Animator>().SetBool("On", true);
            outroBlurb.GetComponent<Animator>().SetBool("On", true);
        }
        else if (stage == 7)
        {

            // Stamped at stage 7, so the recorded duration includes time spent on the outro
            // screen.
            storage.TimeCompleted = DateTime.Now;
            AppManager.GameOver(storage);
        }
    }

    // Use this for initialization
    void Start()
    {
        // Starts with only the intro visible; the outro and answer buttons stay off until
        // IncrementStage reaches stage 1.
        introAnimator.SetBool("On", true);
        if (introFrameAnimator != null)
        {
            introFrameAnimator.SetBool("On", true);
        }

        outroBlurb.GetComponent<Animator>().SetBool("On", false);
        outroButton.GetComponent<Animator>().SetBool("On", false);

        for (int i = 0; i < questionButtons.Count; ++i)
        {
            questionButtons[i].GetComponent<Animator>().SetBool("On", false);
        }

        // A new record is created each time Start runs; TimeStarted marks when the intro appeared.
        storage = new QuestionaireStorage();
        storage.TimeStarted = DateTime.Now;
    }

    void Awake()
    {
        //Deletes the opposite canvas of the one in the scene.
        if (AppManager.UsePhoneVisuals && gameObject.name == "CanvasSTD")
        {
            Destroy(gameObject);
            // Destroy takes effect later in the frame, so returning keeps the discarded canvas
            // from filling its labels below.
            return;
        }
        else if (!AppManager.UsePhoneVisuals && gameObject.name == "CanvasPhone")
        {
            Destroy(gameObject);
            return;
        }

        // Requires at least six question texts and five answer texts to be assigned, or the
        // indexing throws.
        this.questionTexts[0].text = AppManager.GetString(Strings.S.QuestionZero);
        this.questionTexts[1].text = AppManager.GetString(Strings.S.QuestionOne);
        this.questionTexts[2].text = AppManager.GetString(Strings.S.QuestionTwo);
        this.questionTexts[3].text = AppManager.GetString(Strings.S.QuestionThree);
        this.questionTexts[4].text = AppManager.GetString(Strings.S.QuestionFour);
        this.questionTexts[5].text = AppManager.GetString(Strings.S.QuestionFive);

        this.answerTexts[0].text = AppManager.GetString(Strings.S.Never);
        this.answerTexts[1].text = AppManager.GetString(Strings.S.Rarely);
        this.answerTexts[2].text = AppManager.GetString(Strings.S.Sometimes);
        this.answerTexts[3].text = AppManager.GetString(Strings.S.Often);
        this.answerTexts[4].text = AppManager.GetString(Strings.S.AlmostAlways);

        this.introButtonText.text = AppManager.GetString(Strings.S.OK);
        this.outroButtonText.text = AppManager.GetString(Strings.S.OK);

        this.introBlurb.text = AppManager.GetString(Strings.S.QuestionnaireIntroBlurb);
        this.outroBlurb.text = AppManager.GetString(Strings.S.QuestionnaireOutroBlurb);

        // qName may be unassigned, so it is checked for null before use.
        if (this.qName != null)
        {
            this.qName.text = AppManager.GetString(Strings.S.Questionnaire);
        }

        // For Arabic, the intro blurb is right-aligned, and the third answer label is replaced 0.1
        // seconds later by FixArabicText, after the localized text set above.
        if (Strings.currentLanguage == "Arabic")
        {
            introBlurb.alignment = TextAnchor.MiddleRight;
            Invoke("FixArabicText", 0.1f);
        }
    }

    void FixArabicText()
    {
        // Replaces the localized text with a fixed string, then appends a platform newline and a
        // second fixed line.
        answerTexts[2].text = "ثﺪﺤﻳ ﺎﻣ ﺎﻧﺎﻴﺣأ";
        answerTexts[2].text = answerTexts[2].text + System.Environment.NewLine;
        answerTexts[2].text = answerTexts[2].text + "(تاﺮﻣ 5-3)";
    }
}
