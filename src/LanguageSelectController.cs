/*
 * Stores the chosen language in Strings.currentLanguage and in PlayerPrefs under "Language", then
 * routes to the next screen depending on whether the terms were accepted.
 */
using UnityEngine;
using UnityEngine.UI;
using ArabicSupport;

public class LanguageSelectController : MonoBehaviour
{
    public GameObject english;
    public GameObject german;
    public GameObject french;
    public GameObject italian;
    public GameObject spanishSpain;
    public GameObject spanishMexico;
    public GameObject portugueseBrazil;
    public GameObject korean;
    public GameObject chinese;
    public GameObject dutch;
    public GameObject danish;
    public GameObject polish;
    public GameObject japanese;
    public GameObject arabic;
    public GameObject hungarian;

    void Start()
    {
        // Passes the Arabic button's label through ArabicFixer.Fix once at start and replaces the
        // text with the result.
        arabic.GetComponentInChildren<Text>().text = ArabicFixer.Fix(arabic.GetComponentInChildren<Text>().text);
    }

    public void SelectLanguage(string language)
    {
        Strings.currentLanguage = language;
        PlayerPrefs.SetString("Language", language);

        // Only a stored value of exactly 1 counts as accepted; a missing key reads as 0 and sends
        // the user to the first-launch terms screen.
        if(PlayerPrefs.GetInt("AcceptedT&Cs") == 1)
        {
            //Returning user, prevScreen is previously selected screen
            if (!string.IsNullOrEmpty(MenuManager.prevScreen) && MenuManager.prevScreen != "FirstLaunchTandCScreen")
            {
                MenuManager.ShowScreen(MenuManager.prevScreen);
            }
            else //New user with existing account, go to profile select
            {
                MenuManager.ShowScreen("UserSelectScreen");
            }
        }
        else
        {
            MenuManager.ShowScreen("FirstLaunchTandCScreen");
        }
    }

}
