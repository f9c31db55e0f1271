/*
 * Writes localized strings from AppManager.GetString into the six splash labels once at Start;
 * only the name and trials info keys are specific to this screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class TBTSplash : MonoBehaviour
{

    /// <summary>
    /// Assign all six in the Inspector; a missing one throws in SetupText and skips the labels
    /// after it.
    /// </summary>
    public Text gameName;
    public Text trialsInfo;
    public Text mainMenu;
    public Text bottomBlurb;
    public Text tutorial;
    public Text readyToPlay;

    void Start()
    {

        SetupText();

    }

    /// <summary>
    /// Sets the up text.
    /// </summary>
    void SetupText()
    {

        gameName.text = AppManager.GetString(Strings.S.SymbolCheck);
        trialsInfo.text = AppManager.GetString(Strings.S.TBTSplashTrialsInfo);
        mainMenu.text = AppManager.GetString(Strings.S.MainMenu_Navigation);
        bottomBlurb.text = AppManager.GetString(Strings.S.GameSplashBottomBlurb);
        tutorial.text = AppManager.GetString(Strings.S.Tutorial);
        readyToPlay.text = AppManager.GetString(Strings.S.ReadyToPlay);

    }

}
