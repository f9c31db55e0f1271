/*
 * Runs the main menu screen. Each time the screen turns on, SetupText fills the localized labels,
 * shows the user code, sizes the begin-test text for the language and blocks input for 0.25
 * seconds, which Update enforces every frame. Update also plays an intro: while the canvas group
 * is nearly invisible, the game buttons collapse and their container jumps up. Once visible, the
 * container slides down to y = 200 and then the buttons grow to 220.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuController : MonoBehaviour
{

    public Text user;
    public Text beginTest;
    public Text popupAboutThisTool;
    public Text popupAboutThinc;
    public Text popupTandC;
    public Button selectUserBtn;
    public GameObject languageBtn;

	public List<RectTransform> gameButtons = new List<RectTransform>();
	public RectTransform buttonsContainer;

	private float newSize;
	private bool resetAnim;
    public Font robotoFont;

    /// <summary>
    /// Until SetupText first runs, this holds DateTime's default minimum value, so input is allowed
    /// from the start.
    /// </summary>
    private System.DateTime timeToAllowInput;
    CanvasGroup canvasGroup;

    void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        GetComponent<MenuScreenAnimController>().onAction = SetupText;
        GetComponent<MenuScreenAnimController>().offAction = OffAction;
    }

    private void OffAction()
    {
    }

    void Update()
    {
        if(System.DateTime.Now > timeToAllowInput)
        {
            canvasGroup.interactable = true;
        }
        else
        {
            canvasGroup.interactable = false;
        }

		if(canvasGroup.alpha <= 0.01f)
		{
			// resetAnim limits the collapse to once per hidden period; it is cleared as soon as
			// the screen is visible again.
			if(!resetAnim)
			{
				for(int i=0; i<gameButtons.Count; i++)
				{
					gameButtons[i].sizeDelta = Vector2.zero;
				}
				buttonsContainer.anchoredPosition = new Vector2(0, 1000);
				resetAnim = true;
			}
		}
		else
		{
			if(buttonsContainer.anchoredPosition.y != 200)
			{
				// Slides down at 2000 units per second and clamps at 200: starting from 1000 at
				// about 0.0167 s per frame, it moves about 33 units a frame and arrives after
				// about 24 frames.
				buttonsContainer.anchoredPosition = new Vector2(0, buttonsContainer.anchoredPosition.y - 2000 * Time.deltaTime);
				if(buttonsContainer.anchoredPosition.y < 200)
				{
					buttonsContainer.anchoredPosition = new Vector2(0, 200);
				}
			}
			else if(gameButtons[0].sizeDelta.x != 220)
			{
				// Growth starts only once the container sits exactly at 200; every button takes
				// the first button's width plus 1000 units per second, clamped at 220, so growing
				// from 0 takes about 0.22 seconds.
				newSize = gameButtons[0].sizeDelta.x + 1000 * Time.deltaTime;
				if(newSize > 220)
				{
					newSize = 220;
				}

				for(int i=0; i<gameButtons.Count; i++)
				{
					gameButtons[i].sizeDelta = new Vector2(newSize, newSize);
				}
			}

			resetAnim = false;
		}
    }

    void SetupText()
    {
        timeToAllowInput = System.DateTime.Now.Add(System.TimeSpan.FromSeconds(0.25f));
        beginTest.text = AppManager.GetString(Strings.S.BeginTest);
        popupAboutThisTool.text = AppManager.GetString (Strings.S.AboutThisTool);
        popupAboutThinc.text = AppManager.GetString(Strings.S.AboutThinc);
        popupTandC.text = AppManager.GetString (Strings.S.TandCs);

        if (!string.IsNullOrEmpty(MasterStorage.Instance.userData.patientCode))
        {
            string patientCodeTemp = MasterStorage.Instance.userData.patientCode;
            // Keeps at most 10 characters: a 14-character code shows its first 10, and a
            // 6-character code is shown whole.
            user.text = patientCodeTemp.Substring(0, patientCodeTemp.Length > 10 ? 10 : patientCodeTemp.Length);
        }
        else
        {
            user.text = AppManager.GetString(Strings.S.User);
        }

        // Languages not listed keep the current font size; only Hungarian changes the font, and no
        // branch sets it back.
        if (Strings.currentLanguage == "English")
        {
            beginTest.fontSize = 75;
        }
        else if(Strings.currentLanguage == "German")
        {
            beginTest.fontSize = 60;
        }
        else if(Strings.currentLanguage == "French")
        {
            beginTest.fontSize = 49;
        }
        else if(Strings.currentLanguage == "Italian")
        {
            beginTest.fontSize = 73;
        }
        else if(Strings.currentLanguage == "Spanish(Spain)")
        {
            beginTest.fontSize = 50;
        }
        else if(Strings.currentLanguage == "Spanish(Mexico)")
        {
            beginTest.fontSize = 68;
        }
        else if(Strings.currentLanguage == "Portuguese(Brazil)")
        {
            beginTest.fontSize = 70;
        }
        else if(Strings.currentLanguage == "Polish")
        {
            beginTest.fontSize = 75;
        }
        else if(Strings.currentLanguage == "Hungarian")
        {
            beginTest.font = robotoFont;
            beginTest.fontSize = 70;
        }
    }
}
