/*
 * Fills the six splash-screen labels with localized text from AppManager.GetString once, when
 * Unity calls Start; only the trials info differs by platform.
 */
using UnityEngine;
using UnityEngine.UI;

public class CRTSplash : MonoBehaviour
{

    /// <summary>
    /// Each label must be assigned in the Inspector; SetupText writes them in order, so an
    /// unassigned one throws and leaves later labels unset.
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

        gameName.text = AppManager.GetString(Strings.S.Spotter);
        // Windows and OSX append CRT3BKBM on a second line; any other platform gets CRT3BTouch.
        if (AppManager.PlatformType == AppManager.PlatformTypes.Windows ||
            AppManager.PlatformType == AppManager.PlatformTypes.OSX)
        {
            trialsInfo.text = AppManager.GetString(Strings.S.CRTSplashTrialsInfo) + "\n" + AppManager.GetString(Strings.S.CRT3BKBM);
        }
        else
        {
            trialsInfo.text = AppManager.GetString(Strings.S.CRTSplashTrialsInfo) + "\n" + AppManager.GetString(Strings.S.CRT3BTouch);
        }

        mainMenu.text = AppManager.GetString(Strings.S.MainMenu_Navigation);
        bottomBlurb.text = AppManager.GetString(Strings.S.GameSplashBottomBlurb);
        tutorial.text = AppManager.GetString(Strings.S.Tutorial);
        readyToPlay.text = AppManager.GetString(Strings.S.ReadyToPlay);

    }

}
