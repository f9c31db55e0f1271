/*
 * Draws a five-column snapshot graph by moving the vertical texture offsets of five masks on a
 * shared material, with five labels moved in step. GenerateGraph maps raw scores to offsets pos1
 * to pos5, writes the date, and then either starts a coroutine that eases toward them every frame
 * or snaps straight to them. ScoreGraphFromSession feeds it the questionnaire score and four game
 * scores from a session. Start zeroes the offsets and localizes the labels once. Next and Previous
 * step the slider within its range.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class SnapshotGraphController : MonoBehaviour {

    /// <summary>
    /// A Lerp fraction per frame, not per second. Each frame closes 10% of the remaining gap, so
    /// the speed depends on the frame rate.
    /// </summary>
    private float animSpeed = .1f;
    /// <summary>
    /// The label formula reduces to y = -pos × 512. An offset of 0.3 therefore puts a label at
    /// -153.6.
    /// </summary>
    private static float textMax = 512; // Max value of text Y offset
    public Material graphMaterial;
    public Text text1;
    public Text text2;
    public Text text3;
    public Text text4;
    public Text text5;
    public Text dateText;
    public Slider slider;


    /// <summary>
    /// Hidden from the Inspector, but as public fields they are still serialized and can be read by
    /// other scripts.
    /// </summary>
    [HideInInspector]
    public float pos1 = 0;
    [HideInInspector]
    public float pos2 = 0;
    [HideInInspector]
    public float pos3 = 0;
    [HideInInspector]
    public float pos4 = 0;
    [HideInInspector]
    public float pos5 = 0;
    public Animator noDataDisplay;
    public bool isBlank;

    private bool doneSetup = false;

    // Use this for initialization
    void Start () {
            // The doneSetup guard keeps the reset and labelling to a single run.
            if (!doneSetup)
            {
                ResetPositions();
                SetupText();
                doneSetup = true;
            }
      
    }

    public void ScoreGraphFromSession(SessionStorage session)
    {
        // The argument order (questionnaire, CRT, NBack, DSST, TMT) matches labels text1 to text5.
        // The graph always animates.
        GenerateGraph(session.Questionaire.Score, session.CRT.CalculatedScore, session.NBack.CalculatedScore, session.DSST.CalculatedScore, session.TMT.CalculatedScore,true,session.TimeCompleted); 
    }

     //Performs basic manipulation then pumps info to AnimateToPosition
    public void GenerateGraph (float input1, float input2, float input3, float input4, float input5, bool animate, System.DateTime dateTime = default (System.DateTime))
    {
        // Stopping by name halts a running AnimateToPosition started by name, so that two
        // animations never pull the material at once.
        StopCoroutine("AnimateToPosition");


        // Scores are divided by 4000, clamped to 0.2 to 0.8, and flipped about 0.5. For example,
        // 2000 gives 0, 4000 or more gives -0.3, and 0 gives 0.3. A value of -1 passes through
        // unchanged, which puts the label at y 512.
        if (input1 != -1)
        {
            input1 = -(Mathf.Clamp(input1 / 4000, 0.2f, 0.8f) - 0.5f);
        }

        if (input2 != -1)
        {
            input2 = -(Mathf.Clamp(input2 / 4000, 0.2f, 0.8f) - 0.5f);
        }

        if (input3 != -1)
        {
            input3 = -(Mathf.Clamp(input3 / 4000, 0.2f, 0.8f) - 0.5f);
        }

        if (input4 != -1)
        {
            input4 = -(Mathf.Clamp(input4 / 4000, 0.2f, 0.8f) - 0.5f);
        }
        if (input5 != -1)
        {
            input5 = -(Mathf.Clamp(input5 / 4000, 0.2f, 0.8f) - 0.5f);
        }

        pos1 = input1;
        pos2 = input2;
        pos3 = input3;
        pos4 = input4;
        pos5 = input5;


        if (dateText != null)
        {
            // The "m" format is the month-day pattern. With the default DateTime, this shows
            // January 1.
            dateText.text = dateTime.ToString("m");
        }
        StopCoroutine("AnimateToPostion");
        if (animate)
            StartCoroutine("AnimateToPosition");
        else
            SnapToPosition();

    }
    public void NextButtonPressed()
    {
        // Stepping stops at the slider's min and max, so presses at the ends do nothing.
        if (slider.value < slider.maxValue)
        {
            slider.value++;
        }
    }
    public void PrevButtonPressed()
    {
        if (slider.value > slider.minValue)
        {
            slider.value--;
        }
    }
    //Animate to position
    private IEnumerator AnimateToPosition()
    {
        // Loops until GenerateGraph stops it. Lerp only approaches the target and never quite
        // reaches it.
        while (true)
        {
            graphMaterial.SetTextureOffset("_Mask", Vector2.Lerp(graphMaterial.GetTextureOffset("_Mask"), new Vector2(0.4f, pos1), animSpeed));
            graphMaterial.SetTextureOffset("_MaskTwo", Vector2.Lerp(graphMaterial.GetTextureOffset("_MaskTwo"), new Vector2(0.2f, pos2), animSpeed));
            graphMaterial.SetTextureOffset("_MaskThree", Vector2.Lerp(graphMaterial.GetTextureOffset("_MaskThree"), new Vector2(0, pos3), animSpeed));
            graphMaterial.SetTextureOffset("_MaskFour", Vector2.Lerp(graphMaterial.GetTextureOffset("_MaskFour"), new Vector2(-0.2f, pos4), animSpeed));
            graphMaterial.SetTextureOffset("_MaskFive", Vector2.Lerp(graphMaterial.GetTextureOffset("_MaskFive"), new Vector2(-0.4f, pos5), animSpeed));
            // The label y eases toward -pos × 512 while its x stays put. For example, pos 0.3
            // moves it toward -153.6.
            text1.rectTransform.anchoredPosition = Vector2.Lerp(text1.rectTransform.anchoredPosition, new Vector2(text1.rectTransform.anchoredPosition.x, -((pos1 + 0.5f) * textMax - (textMax / 2))), animSpeed);
            text2.rectTransform.anchoredPosition = Vector2.Lerp(text2.rectTransform.anchoredPosition, new Vector2(text2.rectTransform.anchoredPosition.x, -((pos2 + 0.5f) * textMax - (textMax / 2))), animSpeed);
            text3.rectTransform.anchoredPosition = Vector2.Lerp(text3.rectTransform.anchoredPosition, new Vector2(text3.rectTransform.anchoredPosition.x, -((pos3 + 0.5f) * textMax - (textMax / 2))), animSpeed);
            text4.rectTransform.anchoredPosition = Vector2.Lerp(text4.rectTransform.anchoredPosition, new Vector2(text4.rectTransform.anchoredPosition.x, -((pos4 + 0.5f) * textMax - (textMax / 2))), animSpeed);
            text5.rectTransform.anchoredPosition = Vector2.Lerp(text5.rectTransform.anchoredPosition, new Vector2(text5.rectTransform.anchoredPosition.x, -((pos5 + 0.5f) * textMax - (textMax / 2))), animSpeed);
            yield return null;
        }
    }
    //Snap to position
    public void SnapToPosition()
    {
        // Sets the same targets as the animation, applied in a single step.
        graphMaterial.SetTextureOffset("_Mask", new Vector2(0.4f, pos1));
        graphMaterial.SetTextureOffset("_MaskTwo", new Vector2(0.2f, pos2));
        graphMaterial.SetTextureOffset("_MaskThree", new Vector2(0, pos3));
        graphMaterial.SetTextureOffset("_MaskFour", new Vector2(-0.2f, pos4));
        graphMaterial.SetTextureOffset("_MaskFive", new Vector2(-0.4f, pos5));

        text1.rectTransform.anchoredPosition = new Vector2(text1.rectTransform.anchoredPosition.x, -((pos1 + 0.5f) * textMax - (textMax / 2)));
        text2.rectTransform.anchoredPosition = new Vector2(text2.rectTransform.anchoredPosition.x, -((pos2 + 0.5f) * textMax - (textMax / 2)));
        text3.rectTransform.anchoredPosition = new Vector2(text3.rectTransform.anchoredPosition.x, -((pos3 + 0.5f) * textMax - (textMax / 2)));
        text4.rectTransform.anchoredPosition = new Vector2(text4.rectTransform.anchoredPosition.x, -((pos4 + 0.5f) * textMax - (textMax / 2)));
        text5.rectTransform.anchoredPosition = new Vector2(text5.rectTransform.anchoredPosition.x, -((pos5 + 0.5f) * textMax - (textMax / 2)));
    }
    //Reset master image positions
    public void ResetPositions()
    {
        // An offset of 0 and a label y of 0 form the neutral mid-range state, which matches a
        // score of 2000.
        graphMaterial.SetTextureOffset("_Mask", new Vector2(0.4f, 0));
        graphMaterial.SetTextureOffset("_MaskTwo", new Vector2(0.2f, 0));
        graphMaterial.SetTextureOffset("_MaskThree", new Vector2(0, 0));
        graphMaterial.SetTextureOffset("_MaskFour", new Vector2(-0.2f, 0));
        graphMaterial.SetTextureOffset("_MaskFive", new Vector2(-0.4f, 0));

        text1.rectTransform.anchoredPosition = new Vector2(text1.rectTransform.anchoredPosition.x, -((0.5f) * textMax - (textMax / 2)));
        text2.rectTransform.anchoredPosition = new Vector2(text2.rectTransform.anchoredPosition.x, -((0.5f) * textMax - (textMax / 2)));
        text3.rectTransform.anchoredPosition = new Vector2(text3.rectTransform.anchoredPosition.x, -((0.5f) * textMax - (textMax / 2)));
        text4.rectTransform.anchoredPosition = new Vector2(text4.rectTransform.anchoredPosition.x, -((0.5f) * textMax - (textMax / 2)));
        text5.rectTransform.anchoredPosition = new Vector2(text5.rectTransform.anchoredPosition.x, -((0.5f) * textMax - (textMax / 2)));
    }
	private void SetupText () {
        // The label order matches the column order that ScoreGraphFromSession passes in.
        text1.text = AppManager.GetString(Strings.S.Questionnaire);
        text2.text = AppManager.GetString(Strings.S.Spotter);
        text3.text = AppManager.GetString(Strings.S.SymbolCheck_MultiLine);
        text4.text = AppManager.GetString(Strings.S.CodeBreaker_MultiLine);
        text5.text = AppManager.GetString(Strings.S.Trails);
    }
}
