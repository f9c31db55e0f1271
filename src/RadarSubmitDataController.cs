/*
 * Uploads the most recent session's results through the submission handler and shows how the
 * upload went. Setup runs whenever MenuScreenAnimController raises onAction. It gets the handler
 * and the latest session, fills the labels, and then picks a full or a partial upload from five
 * PlayerPrefs flags. Each upload path starts SubmissionMonitor, which polls the handler once per
 * frame until it leaves SUBMITTING and then calls the success or failure handler. The flags qOK,
 * dsstOK, crtOK, tmtOK and nbackOK keep each part's upload status between runs: Submit clears
 * them, a failure copies the handler's done flags into them, and a success sets all of them to 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class RadarSubmitDataController : MonoBehaviour
{
    public GameObject waitingIndicator;

    public Text titleText;
    public Text statusText;
    public Text retryBtnText;
    public Text finishBtnText;

    private RadarSubmissionHandler submissionHandler;

    public Text qText;
    public Text cText;
    public Text nText;
    public Text dText;
    public Text tText;

    private SessionStorage session;
    private int statusFontSize;

    public Button retryBtn;
    public Button finishBtn;

    private void Awake()
    {
        // Uses += so Setup runs each time onAction fires; the handler and session are fetched
        // there, not here.
        GetComponent<MenuScreenAnimController>().onAction += Setup;
        // Keeps the starting font size so Setup can undo the 10-point enlargement that
        // SubmissionSuccess applies.
        statusFontSize = statusText.fontSize;
    }

    /// <summary>
    /// Setting all five flags to 1 makes the next Setup take the full Submit path, and the stored
    /// session count and local time and date record when this upload happened.
    /// </summary>
    private void SubmissionSuccess()
    {
        PlayerPrefs.SetInt("qOK", 1);
        PlayerPrefs.SetInt("dsstOK", 1);
        PlayerPrefs.SetInt("crtOK", 1);
        PlayerPrefs.SetInt("tmtOK", 1);
        PlayerPrefs.SetInt("nbackOK", 1);
        statusText.text = AppManager.GetString(Strings.S.RADARDataSubmitted)+" ✔";
        statusText.fontSize += 10;
        PlayerPrefs.SetInt("RadarSentSessionsCount", MasterStorage.Instance.GetTotalSessionsCount());
        PlayerPrefs.SetString("RadarLastResultsSubmittedAt", DateTime.Now.ToShortTimeString());
        PlayerPrefs.SetString("RadarLastResultsSubmittedOn", DateTime.Now.ToShortDateString());
        finishBtn.gameObject.SetActive(true);
        waitingIndicator.SetActive(false);
    }

    /// <summary>
    /// A registration error schedules a full local wipe; any other failure stores which parts the
    /// handler reported done, so the next Setup resends only the rest.
    /// </summary>
    private void SubmissionFail(RadarSubmissionHandler.State state)
    {
        waitingIndicator.SetActive(false);
        if (state == RadarSubmissionHandler.State.ERROR_REGISTRATION)
        {
            statusText.text = AppManager.GetString(Strings.S.RADARResultsNotSubmittedQR);
            // Invoke finds DeleteUser by its string name, so renaming that method would silently
            // stop this delayed call.
            Invoke("DeleteUser", 10);
        }
        else
        {
            PlayerPrefs.SetInt("qOK", submissionHandler.pdqDone ? 1 : 0);
            PlayerPrefs.SetInt("dsstOK", submissionHandler.codeBreakerDone ? 1 : 0);
            PlayerPrefs.SetInt("crtOK", submissionHandler.spotterDone ? 1 : 0);
            PlayerPrefs.SetInt("tmtOK", submissionHandler.trailsDone ? 1 : 0);
            PlayerPrefs.SetInt("nbackOK", submissionHandler.symbolCheckDone ? 1 : 0);

            statusText.text = AppManager.GetString(Strings.S.RADARResultsNotSubmittedConnection);
            retryBtn.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Clears every flag before sending, so a run interrupted mid-upload leaves all parts marked
    /// unsent and the next Setup sends them again through SubmitPartial.
    /// </summary>
    public void Submit()
    {
        retryBtn.gameObject.SetActive(false);
        waitingIndicator.SetActive(true);

        PlayerPrefs.SetInt("qOK", 0);
        PlayerPrefs.SetInt("dsstOK", 0);
        PlayerPrefs.SetInt("crtOK", 0);
        PlayerPrefs.SetInt("tmtOK", 0);
        PlayerPrefs.SetInt("nbackOK", 0);

        submissionHandler.SubmitData(
            RadarData.QuestionnaireData(session),
            RadarData.DSSTData(session),
            RadarData.CRTData(session),
            RadarData.TMTData(session),
            RadarData.NBackData(session));

        StartCoroutine(SubmissionMonitor());
    }

    /// <summary>
    /// A part is passed as null when its flag is 1, meaning already sent. GetInt without a default
    /// reads a missing key as 0, so that part is rebuilt. Example: with only dsstOK at 1, dsstData
    /// stays null and the other four are built.
    /// </summary>
    private void SubmitPartial()
    {
        retryBtn.gameObject.SetActive(false);
        waitingIndicator.SetActive(true);

        RadarSchemas.PDQ_Data? pdqData = null;
        if (PlayerPrefs.GetInt("qOK") != 1)
        {
            pdqData = RadarData.QuestionnaireData(session);
        }

        RadarSchemas.CodeBreaker_Data? dsstData = null;
        if (PlayerPrefs.GetInt("dsstOK") != 1)
        {
            dsstData = RadarData.DSSTData(session);
        }

        RadarSchemas.Spotter_Data? crtData = null;
        if (PlayerPrefs.GetInt("crtOK") != 1)
        {
            crtData = RadarData.CRTData(session);
        }

        RadarSchemas.Trails_Data? tmtData = null;
        if (PlayerPrefs.GetInt("tmtOK") != 1)
        {
            tmtData = RadarData.TMTData(session);
        }

        RadarSchemas.SymbolCheck_Data? nbData = null;
        if (PlayerPrefs.GetInt("nbackOK") != 1)
        {
            nbData = RadarData.NBackData(session);
        }

        submissionHandler.SubmitData(
            pdqData,
            dsstData,
            crtData,
            tmtData,
            nbData);

        StartCoroutine(SubmissionMonitor());
    }

    /// <summary>
    /// Nothing is rebuilt here; the handler is asked to retry on its own, and the monitor is
    /// restarted to follow the result.
    /// </summary>
    public void Retry()
    {
        retryBtn.gameObject.SetActive(false);
        waitingIndicator.SetActive(true);

        submissionHandler.Retry();

        StartCoroutine(SubmissionMonitor());
    }

    /// <summary>
    /// The first yield gives one frame before polling. After that, any state other than SUBMITTING
    /// or DONE is treated as a failure and passed on.
    /// </summary>
    private IEnumerator SubmissionMonitor()
    {
        statusText.text = AppManager.GetString(Strings.S.RADARSubmittingData);
        yield return null;

        while (submissionHandler.GetState() == RadarSubmissionHandler.State.SUBMITTING)
        {
            yield return null;
        }

        if (submissionHandler.GetState() == RadarSubmissionHandler.State.DONE)
        {
            SubmissionSuccess();
        }
        else
        {
            SubmissionFail(submissionHandler.GetState());
        }
    }

    /// <summary>
    /// Deletes everything under persistentDataPath and every PlayerPrefs key, including the upload
    /// and login flags, then makes a fresh MasterStorage and loads AppEntry.
    /// </summary>
    public void DeleteUser()
    {
        Directory.Delete(Application.persistentDataPath, true);
        PlayerPrefs.DeleteAll();
        MasterStorage.NewInstance();
        SceneManager.LoadScene("AppEntry");
    }

    private void Setup()
    {
        submissionHandler = RadarSubmissionHandler.GetRadarSubmissionHandler();
        // Asks MasterStorage for one session starting at the last index; with 5 sessions that is
        // index 4.
        session = MasterStorage.Instance.GetSessions(MasterStorage.Instance.GetTotalSessionsCount() - 1, 1)[0];

        titleText.text = AppManager.GetString(Strings.S.RADARTestCompletedAt);
        titleText.text += " " + session.TimeCompleted.ToShortTimeString() + " "
            + AppManager.GetString(Strings.S.RADAROn) + " " + session.TimeCompleted.ToShortDateString();
        retryBtnText.text = AppManager.GetString(Strings.S.RADARRetrySubmission);
        finishBtnText.text = AppManager.GetString(Strings.S.OK);

        statusText.text = string.Empty;
        statusText.fontSize = statusFontSize;
        waitingIndicator.SetActive(false);
        finishBtn.gameObject.SetActive(false);

        qText.text = AppManager.GetString(Strings.S.RADARCompleted);
        cText.text = session.CRT.CalculatedCorrectResponses.ToString() + " "
            +AppManager.GetString(Strings.S.RADAROutOf) + " "
            + session.CRT.TrialCount.ToString();
        nText.text = session.NBack.CalculatedCorrectResponses.ToString() + " "
            + AppManager.GetString(Strings.S.RADARCorrect);
        dText.text = session.DSST.CalculatedCorrectResponses.ToString() + " "
            + AppManager.GetString(Strings.S.RADARComplete);
        // Rounded to whole seconds: 12999 ms gives 13 seconds.
        tText.text = Mathf.RoundToInt(session.TMT.CalculatedTimeCompleteGameInMillisecs / 1000f).ToString() + " "
            + AppManager.GetString(Strings.S.RADARSeconds);

        // Here a missing key defaults to 1 and counts as sent, so a fresh install with no flags
        // goes to Submit. Only a stored value other than 1 sends control to SubmitPartial.
        if (PlayerPrefs.GetInt("qOK", 1) != 1
            || PlayerPrefs.GetInt("tmtOK", 1) != 1
            || PlayerPrefs.GetInt("dsstOK", 1) != 1
            || PlayerPrefs.GetInt("crtOK", 1) != 1
            || PlayerPrefs.GetInt("nbackOK", 1) != 1)
        {
            SubmitPartial();
        }
        else
        {
            Submit();
        }
    }
}
