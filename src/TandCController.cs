using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// The terms screens. On FirstLaunchTandCScreen the button accepts the terms, which is kept in
/// PlayerPrefs "AcceptedT&amp;Cs"; on TandCScreen it goes back to the screen that opened it.
/// </summary>
public class TandCController : MonoBehaviour
{
    public bool firstLaunch;
    public Text termsText;
    public Text buttonText;

    void Awake()
    {
        GetComponent<MenuScreenAnimController>().onAction = Setup;
    }

    public void ButtonOnClick()
    {
        if (firstLaunch)
        {
            // LanguageSelectController reads this on later launches and skips the terms.
            PlayerPrefs.SetInt("AcceptedT&Cs", 1);

            if (SceneManager.GetActiveScene().name == "RadarMenu")
            {
                MenuManager.ShowScreen("RadarQRLoginScreen");
            }
            else
            {
                MenuManager.ShowScreen("UserSelectScreen");
            }
        }
        else
        {
            MenuManager.ShowScreen(MenuManager.prevScreen);
        }
    }

    private void Setup()
    {
        // The research platform's study has its own terms; the App Store build carries the store's
        // wording.
        if (SceneManager.GetActiveScene().name == "RadarMenu")
        {
            termsText.text = AppManager.GetString(Strings.S.RADARTerms);
        }
        else if (AppManager.PlatformType == AppManager.PlatformTypes.IOS)
        {
            termsText.text = AppManager.GetString(Strings.S.TermsIOSAppstore);
        }
        else
        {
            termsText.text = AppManager.GetString(Strings.S.TermsFull);
        }

        buttonText.text = AppManager.GetString(firstLaunch ? Strings.S.Accept : Strings.S.Back_Navigation);
    }
}
