/*
 * Drives one tab of the advanced data screen, with the game picked by the GameObject's name
 * ("CRT", "TBT", "DSS", "TMT" or "Questionnaire"). Setup counts that game's stored sessions and
 * returns to the newest page. ShowSessionsGraph, which Awake registers as the screen's onAction,
 * draws the graph at the current offset and writes the same offset and game into ReportGenerator's
 * static fields for an individual game report. The Next and Previous presses move the offset in
 * steps of seven within bounds, redraw, and play a sound. SetButtonTargetAlpha picks target
 * alphas, and Update fades both button groups toward them every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdvancedDataTab : MonoBehaviour
{
    public LineGraphController lineGraphController;

    /// <summary>
    /// Alpha units per second; at 5, a full fade between 0 and 1 takes about 0.2 seconds.
    /// </summary>
    private float buttonFadeSpeed = 5;

    /// <summary>
    /// Zero or negative, in steps of seven. It is passed negated, so the graph and the report
    /// receive 0, 7, 14 and so on, counting back from the newest sessions.
    /// </summary>
    private int sessionsIndex;
    /// <summary>
    /// The number of stored sessions for this tab's game. If the object's name matches none of the
    /// branches, it keeps its earlier value.
    /// </summary>
    private int available;

    public CanvasGroup plusButtonParentGroup, minusButtonParentGroup;
    public Text plusText, minusText;

    private float plusTargetAlpha, minusTargetAlpha;

    public PlaySound playSound;



    public void Setup()
    {
        sessionsIndex = 0;

        plusText.text = AppManager.GetString(Strings.S.Next);
        minusText.text = AppManager.GetString(Strings.S.Previous);
        // The GameObject's name in the scene selects the storage type, so renaming the object
        // leaves available unset.
        if (gameObject.name == "CRT")
        {
            available = MasterStorage.Instance.GetGameDataCount<CRTStorage>(MasterStorage.RetrievalId.Both);
        }
        else if (gameObject.name == "TBT")
        {
            available = MasterStorage.Instance.GetGameDataCount<NBackStorage>(MasterStorage.RetrievalId.Both);
        }
        else if (gameObject.name == "DSS")
        {
            available = MasterStorage.Instance.GetGameDataCount<DSSTStorage>(MasterStorage.RetrievalId.Both);
        }
        else if (gameObject.name == "TMT")
        {

            available = MasterStorage.Instance.GetGameDataCount<TMTStorage>(MasterStorage.RetrievalId.Both);
        }
        else if (gameObject.name == "Questionnaire")
        {

            available = MasterStorage.Instance.GetGameDataCount<QuestionaireStorage>(MasterStorage.RetrievalId.Both);

        }
    }

    public void ShowSessionsGraph()
    {
        // Each branch draws the graph for one storage type and points ReportGenerator at the same
        // game and offset, so an export matches what is on screen.
        if (gameObject.name == "CRT")
        {
            lineGraphController.AdvancedDataGraph<CRTStorage>(-sessionsIndex, MasterStorage.RetrievalId.Both);
            ReportGenerator.context = "IndividualGameReport";
            ReportGenerator.negativeIndex = -sessionsIndex;
            ReportGenerator.specificGame = AppManager.Games.CRT;
        }
        else if (gameObject.name == "TBT")
        {
            lineGraphController.AdvancedDataGraph<NBackStorage>(-sessionsIndex, MasterStorage.RetrievalId.Both);
            ReportGenerator.context = "IndividualGameReport";
            ReportGenerator.negativeIndex = -sessionsIndex;
            ReportGenerator.specificGame = AppManager.Games.NBack;
        }
        else if (gameObject.name == "DSS")
        {
            lineGraphController.AdvancedDataGraph<DSSTStorage>(-sessionsIndex, MasterStorage.RetrievalId.Both);
            ReportGenerator.context = "IndividualGameReport";
            ReportGenerator.negativeIndex = -sessionsIndex;
            ReportGenerator.specificGame = AppManager.Games.DSST;
        }
        else if (gameObject.name == "TMT")
        {
            lineGraphController.AdvancedDataGraph<TMTStorage>(-sessionsIndex, MasterStorage.RetrievalId.Both);
            ReportGenerator.context = "IndividualGameReport";
            ReportGenerator.negativeIndex = -sessionsIndex;
            ReportGenerator.specificGame = AppManager.Games.TMT;
        }
        else if (gameObject.name == "Questionnaire")
        {
            lineGraphController.AdvancedDataGraph<QuestionaireStorage>(-sessionsIndex, MasterStorage.RetrievalId.Both);
            ReportGenerator.context = "IndividualGameReport";
            ReportGenerator.negativeIndex = -sessionsIndex;
            ReportGenerator.specificGame = AppManager.Games.Questionnaire;
        }
        // The button state is recomputed after every redraw, so it follows the clamped index.
        SetButtonTargetAlpha();
    }

    public void PlusButtonPress()
    {
        // Moves toward newer sessions, never above 0. For example, -5 + 7 = 2 is clamped to 0.
        sessionsIndex += 7;

        if (sessionsIndex > 0)
            sessionsIndex = 0;

        ShowSessionsGraph();
        playSound.Play();
    }

    public void MinusButtonPress()
    {
        sessionsIndex -= 7;

        // The floor is -(available - 7), so the oldest page still holds seven sessions. With 20
        // sessions, 0 becomes -7, then -14, which is clamped to -13.
        if (sessionsIndex < -(available - 7))
            sessionsIndex = -(available - 7);

        ShowSessionsGraph();
        playSound.Play();
    }

    public void SetButtonTargetAlpha()
    {
        // Seven or fewer sessions fit on one page, so both buttons fade out and stop taking input.
        if (available < 8)
        {
            plusTargetAlpha = 0;
            plusButtonParentGroup.interactable = false;

            minusTargetAlpha = 0;
            minusButtonParentGroup.interactable = false;
            return;
        }

        // At the oldest page only Next is offered. With 8 or more sessions this floor is at most
        // -1, so it never coincides with the newest-page case below.
        if (sessionsIndex == -(available - 7))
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

    void Update()
    {
        // Each group keeps moving by speed times deltaTime until its alpha passes the target.
        // Targets are only ever 0 or 1.
        if (plusTargetAlpha == 1 && plusButtonParentGroup.alpha < plusTargetAlpha)
            plusButtonParentGroup.alpha += buttonFadeSpeed * Time.deltaTime;
        else if (plusTargetAlpha == 0 && plusButtonParentGroup.alpha > plusTargetAlpha)
            plusButtonParentGroup.alpha -= buttonFadeSpeed * Time.deltaTime;

        if (minusTargetAlpha == 1 && minusButtonParentGroup.alpha < minusTargetAlpha)
            minusButtonParentGroup.alpha += buttonFadeSpeed * Time.deltaTime;
        else if (minusTargetAlpha == 0 && minusButtonParentGroup.alpha > minusTargetAlpha)
            minusButtonParentGroup.alpha -= buttonFadeSpeed * Time.deltaTime;
    }

	void Awake()
	{
        // Each time the screen fires its action, the graph is redrawn at the current index.
        GetComponent<MenuScreenAnimController>().onAction = ShowSessionsGraph;
    }
}
