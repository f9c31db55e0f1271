/*
 * Runs the begin-test screen. Begin shows a waiting indicator and asks RadarRegistrationHandler to
 * refresh the token; success starts the test through AppManager, and failure shows an error box.
 * Token and QR-code errors offer only a button that wipes local data and reloads AppEntry, while
 * other errors offer a button that re-enables begin. Each time the screen turns on, OnAction
 * resets the labels, the last-submission line and the visible controls.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class RadarBeginTestController : MonoBehaviour
{
	public Text tandCBtnText;
	public Text beginTestBtnText;
	public Text lastSubmissionText;
	public GameObject waitingIndicator;
	public GameObject beginTestBtn;
	public GameObject errorMessageBox;
	public GameObject refreshErrorBtn;
	public GameObject genericErrorBtn;
	public Text refreshErrorBtnText;
	public Text genericErrorBtnText;
	public Text errorMessageText;

	public static bool notifyReRegistered = false;

	public void Awake()
	{
		// += adds this handler alongside any others on the screen's onAction instead of replacing
		// them.
		GetComponent<MenuScreenAnimController>().onAction += OnAction;
	}

	public void BeginTest()
	{
		waitingIndicator.SetActive(true);
		beginTestBtn.SetActive(false);
		// The begin button stays hidden until OnGenericErrorBtn or the next OnAction shows it
		// again; Success does not restore it.
		RadarRegistrationHandler.RefreshRefreshToken(Success, Failure);
	}

	private void Success(RadarRegistrationHandler.Warnings warning)
	{
		waitingIndicator.SetActive(false);
		AppManager.Instance.StartTest();
	}

	private void Failure(RadarRegistrationHandler.Errors error)
	{
		waitingIndicator.SetActive(false);
		ShowErrorMessage(error == RadarRegistrationHandler.Errors.REFRESH_TOKEN || error == RadarRegistrationHandler.Errors.QRCODE);
	}

	public void OnRefreshErrorBtn()
	{
		// Files and preferences are erased before MasterStorage is recreated and AppEntry loads;
		// afterwards RadarLoggedIn reads as 0.
		Directory.Delete(Application.persistentDataPath, true);
		PlayerPrefs.DeleteAll();
		MasterStorage.NewInstance();
		UnityEngine.SceneManagement.SceneManager.LoadScene("AppEntry");
	}

	public void OnGenericErrorBtn()
	{
		HideErrorMessage();
		beginTestBtn.SetActive(true);
	}

	private void ShowErrorMessage(bool isTokenError)
	{
		if(isTokenError)
		{
			errorMessageText.text = AppManager.GetString(Strings.S.RADARResultsNotSubmittedQR);
			genericErrorBtn.SetActive(false);
			refreshErrorBtn.SetActive(true);
		}
		else
		{
			errorMessageText.text = AppManager.GetString(Strings.S.RADARCannotConnectToServer);
			refreshErrorBtn.SetActive(false);
			genericErrorBtn.SetActive(true);
		}

		errorMessageBox.gameObject.SetActive(true);
	}

	private void HideErrorMessage()
	{
		refreshErrorBtn.SetActive(false);
		genericErrorBtn.SetActive(false);
		errorMessageBox.SetActive(false);
	}

	private void OnAction()
	{
		tandCBtnText.text = AppManager.GetString(Strings.S.TandCs);

		if(Strings.currentLanguage == "English")
		{
			beginTestBtnText.text = "Begin\nTest";
		}
		else
		{
			beginTestBtnText.text = AppManager.GetString(Strings.S.BeginTest);
		}

		refreshErrorBtnText.text = AppManager.GetString(Strings.S.OK);
		genericErrorBtnText.text = AppManager.GetString(Strings.S.OK);

		string resultsSubmittedAt = PlayerPrefs.GetString("RadarLastResultsSubmittedAt");
		string resultsSubmittedOn = PlayerPrefs.GetString("RadarLastResultsSubmittedOn");
		// The line is replaced only when both stored strings are missing or empty. Otherwise, with
		// time T and date D stored, it reads the at-label, T, the on-label and D, joined by
		// spaces.
		if(string.IsNullOrEmpty(resultsSubmittedAt) && string.IsNullOrEmpty(resultsSubmittedOn))
		{
			if(notifyReRegistered)
			{
				lastSubmissionText.text = AppManager.GetString(Strings.S.RADARReRegistered);
			}
			else
			{
				lastSubmissionText.text = string.Empty;
			}
		}
		else
		{
			lastSubmissionText.text = AppManager.GetString(Strings.S.RADARLastResultsSubmittedAt);
			lastSubmissionText.text += " " + resultsSubmittedAt + " " + AppManager.GetString(Strings.S.RADAROn) + " " + resultsSubmittedOn;
		}

		waitingIndicator.SetActive(false);
		errorMessageBox.SetActive(false);
		beginTestBtn.SetActive(true);
	}
}
