/*
 * Coordinates which menu screen is visible. Start picks the screen list by active scene name; in
 * the menu scene it first destroys either the phone or the standard visual set, keeping the other
 * set and its report generator. It then collects objects tagged Graphs and shows the first screen.
 * ShowScreen is the single switch point: it records the current and previous screen names, shows
 * graphs only for the history and advanced-data screens, and turns on the screen whose object name
 * matches while turning the rest off. All state is static, so it outlives scene loads, and
 * ShowScreen needs Start to have filled screens first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuManager : MonoBehaviour
{
    /// <summary>
    /// Filled by Start for the active scene; ShowScreen iterates it, so it must be assigned before
    /// any screen switch.
    /// </summary>
    private static List<MenuScreenAnimController> screens;
    private static List<GameObject> graphs = new List<GameObject>();
    /// <summary>
    /// Static, so it stays false after the first Start consumes it, even when the scene is loaded
    /// again; later loads skip the language screen.
    /// </summary>
    private static bool isFirstLoad = true;

    internal static ReportGenerator reportGenerator;

    /// <summary>
    /// Object names of the shown screen and of the one before it; ShowScreen updates both, and back
    /// navigation and language selection read prevScreen.
    /// </summary>
    internal static string currentScreen;
    internal static string prevScreen;

    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            BackButtonOnClick();
        }
    }

    void Start()
    {
        // DestroyImmediate removes the unused visual set at once, so the GameObject.Find calls
        // below and the Graphs tag search only see the set that is kept.
        if(SceneManager.GetActiveScene().name == "MenuScene")
		{
			Transform canvas;

			if(AppManager.UsePhoneVisuals)
			{
				DestroyImmediate(GameObject.Find("RingSTD"));
				DestroyImmediate(GameObject.Find("MenuCanvasSTD"));
				DestroyImmediate(GameObject.Find("ReportGeneratorSTD"));
				DestroyImmediate(GameObject.Find("LineGraphCameraSTD"));
				DestroyImmediate(GameObject.Find("SnapshotGraphCameraSTD"));

				reportGenerator = GameObject.Find("ReportGeneratorPhone").GetComponent<ReportGenerator>();
				canvas = GameObject.Find("MenuCanvasPhone").transform;
			}
			else
			{
				DestroyImmediate(GameObject.Find("MenuCanvasPhone"));
				DestroyImmediate(GameObject.Find("ReportGeneratorPhone"));
				DestroyImmediate(GameObject.Find("LineGraphCameraPhone"));
				DestroyImmediate(GameObject.Find("SnapshotGraphCameraPhone"));

				reportGenerator = GameObject.Find("ReportGeneratorSTD").GetComponent<ReportGenerator>();
				canvas = GameObject.Find("MenuCanvasSTD").transform;
			}

			graphs = new List<GameObject>(GameObject.FindGameObjectsWithTag("Graphs"));

			screens = new List<MenuScreenAnimController>();
			screens.Add(canvas.Find("MainMenuScreen").GetComponent<MenuScreenAnimController>());
			screens.Add(canvas.Find("HistoryScreen").GetComponent<MenuScreenAnimController>());
			screens.Add(canvas.Find("AdvancedDataScreen").GetComponent<MenuScreenAnimController>());
			screens.Add(canvas.Find("AboutThincScreen").GetComponent<MenuScreenAnimController>());
			screens.Add(canvas.Find("AboutThisToolScreen").GetComponent<MenuScreenAnimController>());
			screens.Add(canvas.Find("SettingsScreen").GetComponent<MenuScreenAnimController>());
			screens.Add(canvas.Find("TandCScreen").GetComponent<MenuScreenAnimController>());
			screens.Add(canvas.Find("FirstLaunchTandCScreen").GetComponent<MenuScreenAnimController>());
			screens.Add(canvas.Find("LanguageSelectScreen").GetComponent<MenuScreenAnimController>());
			screens.Add(canvas.Find("UserSelectScreen").GetComponent<MenuScreenAnimController>());
		}
		else if(SceneManager.GetActiveScene().name == "AndMeIntro")
		{
			Transform canvas = GameObject.Find("MenuCanvas").transform;
			
			screens = new List<MenuScreenAnimController>();
			screens.Add(canvas.Find("MainScreen").GetComponent<MenuScreenAnimController>());
		}
		else if(SceneManager.GetActiveScene().name == "RadarMenu")
		{
			Transform canvas = GameObject.Find("MenuCanvas").transform;

			screens = new List<MenuScreenAnimController>();
			screens.Add(canvas.Find("TandCScreen").GetComponent<MenuScreenAnimController>());
			screens.Add(canvas.Find("FirstLaunchTandCScreen").GetComponent<MenuScreenAnimController>());
			screens.Add(canvas.Find("LanguageSelectScreen").GetComponent<MenuScreenAnimController>());
			screens.Add(canvas.Find("RadarQRLoginScreen").GetComponent<MenuScreenAnimController>());
			screens.Add(canvas.Find("RadarTextLoginScreen").GetComponent<MenuScreenAnimController>());
			screens.Add(canvas.Find("RadarSubmitDataScreen").GetComponent<MenuScreenAnimController>());
			screens.Add(canvas.Find("RadarBeginTestScreen").GetComponent<MenuScreenAnimController>());
		}

        ShowFirstScreen();
    }

    private void ShowFirstScreen()
    {
        if (SceneManager.GetActiveScene().name == "MenuScene")
        {
            if (isFirstLoad)
            {
                isFirstLoad = false;
                ShowScreen("LanguageSelectScreen");
            }
            else
            {
                ShowScreen("MainMenuScreen");
            }
        }
        else if (SceneManager.GetActiveScene().name == "AndMeIntro")
        {
            ShowScreen("MainScreen");
        }
        else if (SceneManager.GetActiveScene().name == "RadarMenu")
        {
            // On later loads, unsent data takes priority over login. A missing "RadarLoggedIn" key
            // reads as 0, which means not logged in. On the first load the language screen comes
            // first, and a returning user goes back from it to the screen a later load would show.
            if (isFirstLoad)
            {
                isFirstLoad = false;
                currentScreen = AppManager.HasUnsentRadarData ? "RadarSubmitDataScreen" : PlayerPrefs.GetInt("RadarLoggedIn", 0) == 0 ? "RadarQRLoginScreen" : "RadarBeginTestScreen";
                ShowScreen("LanguageSelectScreen");
            }
            else if (AppManager.HasUnsentRadarData)
            {
                ShowScreen("RadarSubmitDataScreen");
            }
            else if (PlayerPrefs.GetInt("RadarLoggedIn", 0) == 0)
            {
                ShowScreen("RadarQRLoginScreen");
            }
            else
            {
                ShowScreen("RadarBeginTestScreen");
            }
        }

    }

	/// <summary>
	/// Back from history goes to the main menu, and from the main menu it quits. From settings it
	/// does nothing while SettingsController.isNewUser is set. Every other screen returns to
	/// prevScreen, or quits when there is none.
	/// </summary>
	private void BackButtonOnClick()
    {

        if (currentScreen == "HistoryScreen")
        {
            ShowScreen("MainMenuScreen");
        }
        else if (currentScreen == "MainMenuScreen")
        {
            Application.Quit();
        }
        else if (currentScreen == "SettingsScreen")
        {
            if (!SettingsController.isNewUser)
            {
                ShowScreen("MainMenuScreen");
            }
        }
        else
        {
            // ShowScreen overwrites prevScreen with the current name, so going from A to B and
            // pressing back twice shows A, then B again, instead of walking further back.
            if (!string.IsNullOrEmpty(prevScreen))
            {
                ShowScreen(prevScreen);
            }
            else
            {
                Application.Quit();
            }
        }
    }

    public static void ShowScreen(string screenToShow)
    {
        // Recorded before any screen is switched, so a screen's On callback below can already read
        // the new currentScreen and prevScreen.
        prevScreen = currentScreen;
        currentScreen = screenToShow;

        if (screenToShow == "HistoryScreen" || screenToShow == "AdvancedDataScreen")
        {
            foreach (GameObject graph in graphs)
            {
                graph.SetActive(true);
            }
        }
        else
        {
            foreach (GameObject graph in graphs)
            {
                 graph.SetActive(false);
            }
        }

        // Null entries are skipped and the match is on the GameObject name, so a name absent from
        // the list turns every screen off.
        foreach (MenuScreenAnimController screen in screens)
        {
            if (screen != null)
            {
                if (screen.name == screenToShow)
                {
                    screen.On();
                }
                else
                {
                    screen.Off();
                }
            }
        }

        AppManager.playTransitionSound = 2;
    }
}
