/*
 * Sets up the advanced data screen each time its MenuScreenAnimController fires onAction. Setup
 * localizes every label, calls Setup on each AdvancedDataTab, schedules a reset of the tab panel
 * to tab 0, and places the two export buttons in the Arabic or the default layout. Awake has to
 * run before any Setup, because it registers Setup as the callback and records the default button
 * positions that Setup restores for every other language. The popup's settings button raises a
 * static flag and then switches to the settings screen.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class AdvancedDataController : MonoBehaviour
{

    public TabbedPanelController tabPanelController;
    public List<AdvancedDataTab> advancedDataTabs = new List<AdvancedDataTab>();
    public Text crtLabel1, crtLabel2;
    public Text tbtLabel1, tbtLabel2;
    public Text dssLabel1, dssLabel2;
    public Text tmtLabel1, tmtLabel2;
    public Text questionLabel1, questionLabel2;
    public Text exportReport, exportCSVReport, exportCSVFullReport,settings,mainMenu;
    public Text testData;
    public Text reportNoDataPopupBody;
    public Text reportNoDataPopupBtn;
    public Button exportButton;
    public Button exportCSVButton;
    /// <summary>
    /// Inspector-set local positions for the two export buttons, used only when the current
    /// language is "Arabic".
    /// </summary>
    public Vector3 arabicExportPos;
    public Vector3 arabicCSVPos;

    /// <summary>
    /// Captured once in Awake from the scene layout, so a later switch away from Arabic moves the
    /// buttons back to where they started.
    /// </summary>
    private Vector3 defaultExportPos;
    private Vector3 defaultCSVPos;
    void Setup()
    {
        // The tab reset runs 0.1 seconds later, after this Setup has returned, rather than in line
        // with the steps below.
        Invoke("DelayedTabChange", 0.1f);
        SetupText();
        foreach (AdvancedDataTab tab in advancedDataTabs)
        {
            tab.Setup();
        }

        // Exact string match; any other language value, including an unknown one, takes the
        // default positions.
        if (Strings.currentLanguage == "Arabic")
        {
            exportButton.GetComponent<RectTransform>().localPosition  = arabicExportPos;
            exportCSVButton.GetComponent<RectTransform>().localPosition = arabicCSVPos;
        }
        else
        {
            exportButton.GetComponent<RectTransform>().localPosition = defaultExportPos;
            exportCSVButton.GetComponent<RectTransform>().localPosition = defaultCSVPos;
        }
    }

    void DelayedTabChange()
    {
        tabPanelController.Reset(0);
    }

    void Awake()
    {
        // Plain assignment replaces any onAction delegate already set on that component instead of
        // adding to it.
        GetComponent<MenuScreenAnimController>().onAction = Setup;
        defaultExportPos = exportButton.GetComponent<RectTransform>().localPosition;
        defaultCSVPos = exportCSVButton.GetComponent<RectTransform>().localPosition;
    }

    private void SetupText()
    {
        // Chained assignment puts the same localized string on both labels of each pair.
        crtLabel1.text = crtLabel2.text = AppManager.GetString(Strings.S.Spotter);
        tbtLabel1.text = tbtLabel2.text = AppManager.GetString(Strings.S.SymbolCheck);
        dssLabel1.text = dssLabel2.text = AppManager.GetString(Strings.S.CodeBreaker);
        tmtLabel1.text = tmtLabel2.text = AppManager.GetString(Strings.S.Trails);
        questionLabel1.text = questionLabel2.text = AppManager.GetString(Strings.S.Questionnaire);
        exportReport.text = AppManager.GetString(Strings.S.ExportReport);
        exportCSVReport.text = AppManager.GetString(Strings.S.ExportCSVReport);
        exportCSVFullReport.text = AppManager.GetString(Strings.S.ExportCSVFullReport);
        settings.text = AppManager.GetString(Strings.S.Settings_Navigation);
        mainMenu.text = AppManager.GetString(Strings.S.MainMenu_Navigation);
        testData.text = AppManager.GetString(Strings.S.TestData);

        // POPUP
        reportNoDataPopupBody.text = AppManager.GetString(Strings.S.NotEnoughDataReport);
        reportNoDataPopupBtn.text = AppManager.GetString(Strings.S.OK);
    }

    public void PopupSettingsButtonOnClick()
    {
        // The flag is set before ShowScreen, so it is already true when the settings screen is
        // shown.
        SettingsController.goToReportTab = true;
        MenuManager.ShowScreen("SettingsScreen");
        
    }
}
