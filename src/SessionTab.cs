/*
 * Pages a line graph of seven sessions at a time through the stored sessions and keeps the report
 * selection in step with it. The plus and minus handlers move sessionsIndex by seven within the
 * stored range. ShowSessionsGraph then redraws and writes "SevenSession" and the negated index
 * into ReportGenerator's static fields, so a CSV export covers the page shown.
 * SetButtonTargetAlpha decides which paging buttons are usable, and Update fades each button group
 * toward its target every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class SessionTab : MonoBehaviour
{
    public LineGraphController lineGraphController;
    /// <summary>
    /// Static, so the page position survives between visits unless ShowSessionsGraph is asked to
    /// reset it.
    /// </summary>
    public static int sessionsIndex = 0;

    public CanvasGroup plusButtonParentGroup;
    public CanvasGroup minusButtonParentGroup;

    public Text plusText;
    public Text minusText;

    /// <summary>
    /// Only 0 or 1 is ever assigned, and Update compares against these exact values.
    /// </summary>
    float plusTargetAlpha;
    float minusTargetAlpha;

    public Text crtText;
    public Text tbtText;
    public Text dssText;
    public Text tmtText;
    public Text moodText;

    public PlaySound playSound;

    /// <summary>
    /// Alpha change per second: a full fade from 1 to 0 takes about 0.2 s.
    /// </summary>
    float buttonFadeSpeed = 5f;
    public void ShowSessionsGraph(bool resetIndex)
    {
        if (resetIndex)
            sessionsIndex = 0;

        // Button captions are set only for the non-phone layout.
        if (!AppManager.UsePhoneVisuals)
        {
            plusText.text = AppManager.GetString(Strings.S.Next);
            minusText.text = AppManager.GetString(Strings.S.Previous);
        }

        // The graph receives the same offset that is stored as ReportGenerator.negativeIndex.
        lineGraphController.GraphFromSessions(true, -sessionsIndex, true, true, true, true, true);
        SetButtonTargetAlpha();

        ReportGenerator.context = "SevenSession";
        ReportGenerator.negativeIndex = -sessionsIndex;

    }

    public void PlusButtonPress()
    {
        // Moves the window toward the end of the list, clamped at 0. From -10 a press gives -3;
        // from -3 it would give 4, which is clamped to 0.
        sessionsIndex += 7;
        if (sessionsIndex > 0)
        {
            sessionsIndex = 0;
        }
        ShowSessionsGraph(false);
        playSound.Play();
    }

    public void MinusButtonPress()
    {
        sessionsIndex -= 7;
        // Keeps the window start from going before the first session. With 20 sessions the limit
        // is -13, so a press from -7 lands on -13, not -14, and the window covers sessions 0 to 6.
        if (sessionsIndex < -(MasterStorage.Instance.GetTotalSessionsCount() - 7))
        {
            sessionsIndex = -(MasterStorage.Instance.GetTotalSessionsCount() - 7);
        }
        ShowSessionsGraph(false);
        playSound.Play();
    }

    public void SetButtonTargetAlpha()
    {
        // With fewer than 8 sessions everything fits on one page, so both buttons are hidden and
        // disabled. Otherwise only plus is usable on the earliest page, only minus at 0, and both
        // in between.
        if (MasterStorage.Instance.GetTotalSessionsCount() < 8)
        {
            plusTargetAlpha = 0;
            plusButtonParentGroup.interactable = false;
            minusTargetAlpha = 0;
            minusButtonParentGroup.interactable = false;
        }
        else if (sessionsIndex == -(MasterStorage.Instance.GetTotalSessionsCount() - 7))
        {
            plusTargetAlpha = 1;
            plusButtonParentGroup.interactable = true;
            minusTargetAlpha = 0;
            minusButtonParentGroup.interactable = false;
        }
        else if (sessionsIndex == 0)
        {
            plusTargetAlpha = 0;
            plusButtonParentGroup.interactable = false;
            minusTargetAlpha = 1;
            minusButtonParentGroup.interactable = true;
        }
        else
        {
            plusTargetAlpha = 1;
            plusButtonParentGroup.interactable = true;
            minusTargetAlpha = 1;
            minusButtonParentGroup.interactable = true;
        }
    }

    /// <summary>
    /// The interactable flags change at once in SetButtonTargetAlpha, so a button stops taking
    /// input before its fade finishes.
    /// </summary>
    private void Update()
    {
        if (plusTargetAlpha == 1 && plusButtonParentGroup.alpha < plusTargetAlpha)
        {
            plusButtonParentGroup.alpha += buttonFadeSpeed * Time.deltaTime;
        }
        else if(plusTargetAlpha == 0 && plusButtonParentGroup.alpha > plusTargetAlpha)
        {
            plusButtonParentGroup.alpha -= buttonFadeSpeed * Time.deltaTime;
        }

        if (minusTargetAlpha == 1 && minusButtonParentGroup.alpha < minusTargetAlpha)
        {
            minusButtonParentGroup.alpha += buttonFadeSpeed * Time.deltaTime;
        }
        else if (minusTargetAlpha == 0 && minusButtonParentGroup.alpha > minusTargetAlpha)
        {
            minusButtonParentGroup.alpha -= buttonFadeSpeed * Time.deltaTime;
        }
    }

    private void Start()
    {
        SetupText();
    }
    /// <summary>
    /// The null checks let a layout omit any of the five labels; the labels are written only for
    /// the non-phone layout.
    /// </summary>
    void SetupText()
    {
        if (!AppManager.UsePhoneVisuals)
        {
            if (crtText != null)
            {
                crtText.text = AppManager.GetString(Strings.S.Spotter);
            }
            if (tbtText != null)
            {
                tbtText.text = AppManager.GetString(Strings.S.SymbolCheck);
            }
            if (dssText != null)
            {
                dssText.text = AppManager.GetString(Strings.S.CodeBreaker);
            }
            if (tmtText != null)
            {
                tmtText.text = AppManager.GetString(Strings.S.Trails);
            }
            if (moodText != null)
            {
                moodText.text = AppManager.GetString(Strings.S.Questionnaire);
            }
        }
    }
}
