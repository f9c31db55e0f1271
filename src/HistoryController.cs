/*
 * Localizes and prepares a history screen each time it is shown, and tidies up when it is hidden.
 * Awake hooks Setup and End into the screen's MenuScreenAnimController and records the export
 * buttons' scene positions before anything can move them. Setup then sets every label, enables the
 * snapshot camera, sets up the single-session tab and report generator, and places the export
 * buttons for the current language. End disables the camera and clears a session graph.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class HistoryController : MonoBehaviour
{

	public Toggle toggleAll;
	public List<Toggle> toggles = new List<Toggle>();

	public Text patientCode;
	public Text dash;
	public Text advancedData;
	public Text exportReport;
	public Text exportCSVReport;
	public Text exportCSVFullReport;
	public Text settings;
	public Text singleTestIndex1;
	public Text singleTestIndex2;
	public Text sevenTestIndex1;
	public Text sevenTestIndex2;
	public Text notEnoughDataText;
	public Text reportNoDataPopupBody;
	public Text reportNoDataPopupBtn;

	public SingleSessionTab singleSessionTab;
	public TabbedPanelController tabPanelController;

	public Camera snapshotCamera;

	public Button exportButton;
	public Button exportCSVButton;
	public Vector3 arabicExportPos;
	public Vector3 arabicCSVPos;
	private Vector3 defaultExportPos;
	private Vector3 defaultCSVPos;

	/// <summary>
	/// Setting isOn copies the master toggle's state onto every listed toggle; a toggle that
	/// already has that state is left as it is.
	/// </summary>
	public void AllToggleChanged()
	{
		foreach(Toggle toggle in toggles)
		{
			toggle.isOn = toggleAll.isOn;
		}
	}

	void Setup()
	{
		// Runs DelayedTabChange 0.1 seconds later, so the tab panel is reset to tab 0 on a later
		// frame rather than inside this On callback.
		Invoke("DelayedTabChange",0.1f);
		
		snapshotCamera.enabled = true;

		dash.text = AppManager.GetString(Strings.S.MainMenu_Navigation);
		advancedData.text = AppManager.GetString(Strings.S.GameData_Navigation);
		exportReport.text = AppManager.GetString(Strings.S.ExportReport);
		exportCSVReport.text = AppManager.GetString(Strings.S.ExportCSVReport);
		exportCSVFullReport.text = AppManager.GetString(Strings.S.ExportCSVFullReport);
		settings.text = AppManager.GetString(Strings.S.Settings_Navigation);
		singleTestIndex1.text = AppManager.GetString(Strings.S.SingleTestIndex_Tab);
		singleTestIndex2.text = AppManager.GetString(Strings.S.SingleTestIndex_Tab);
		sevenTestIndex1.text = AppManager.GetString(Strings.S.SevenTestIndex_Tab);
		sevenTestIndex2.text = AppManager.GetString(Strings.S.SevenTestIndex_Tab);
		notEnoughDataText.text = AppManager.GetString(Strings.S.NotEnoughData);
		reportNoDataPopupBody.text = AppManager.GetString(Strings.S.NotEnoughDataReport);
		reportNoDataPopupBtn.text = AppManager.GetString(Strings.S.OK);

		singleSessionTab.Setup();
		MenuManager.reportGenerator.UpdateStrings();

		// Only the exact name "Arabic" uses the alternative positions; every other language
		// restores the positions captured in Awake, so switching away from Arabic moves the
		// buttons back.
		if(Strings.currentLanguage == "Arabic")
		{
			exportButton.GetComponent<RectTransform>().localPosition = arabicExportPos;
			exportCSVButton.GetComponent<RectTransform>().localPosition = arabicCSVPos;
		}
		else
		{
			exportButton.GetComponent<RectTransform>().localPosition = defaultExportPos;
			exportCSVButton.GetComponent<RectTransform>().localPosition = defaultCSVPos;
		}
	}

	void End()
	{
		snapshotCamera.enabled = false;

		// If no active SessionTab is found, the exception is caught, so End still finishes with
		// the camera already disabled.
		try
		{
			FindObjectOfType<SessionTab>().lineGraphController.ClearGraph();
		}
		catch{}

	}

	void Awake()
	{
		GetComponent<MenuScreenAnimController>().onAction = Setup;
		GetComponent<MenuScreenAnimController>().offAction = End;

		defaultExportPos = exportButton.GetComponent<RectTransform>().localPosition;
		defaultCSVPos = exportCSVButton.GetComponent<RectTransform>().localPosition;
	}

	void DelayedTabChange()
	{
		tabPanelController.Reset(0);
	}

    public void PopupSettingsButtonOnClick()
	{
        // Set before ShowScreen so the flag is already in place when the settings screen is turned
        // on.
        SettingsController.goToReportTab = true;
        MenuManager.ShowScreen("SettingsScreen");
    }
}
