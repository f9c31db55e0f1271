/*
 * Runs the scene shown between tests. A static stage counter survives scene loads. For stages
 * below 5, it animates the marker of the next test and then loads the Questionnaire scene (stage
 * 0) or the instructions scene, incrementing stage. At stage 5 it shows the results; when the menu
 * scene is "AndMeIntro", it submits all five tests through WebSubmission, and each callback stores
 * a success or failure string in a static field and refreshes the text. End either resends the
 * failed tests under a 20-second monitor, or saves the session, resets stage, and returns to the
 * menu.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using DG.Tweening;
using THINC;

public class InterGameScene : MonoBehaviour
{
    /// <summary>
    /// Static, so it keeps its value across SceneManager.LoadScene. Values 0 to 4 pick the test
    /// marker to animate, and 5 shows the results view.
    /// </summary>
    private static int stage;

    public MenuScreenAnimController screen;
    public RectTransform q, c, n, d, t;
    private Ease easeType = Ease.OutQuad;
    private float scaleDuration = 1.5f;
    private float introWaitDuration = 1f, outroWaitDuration = 1f;

    /// <summary>
    /// DataSentOK compares each status to this string by value.
    /// </summary>
    private string dataSent = "Submission\ncomplete";
    private string dataSendFailed = "Submission\nfailed";

    /// <summary>
    /// The status of each of the five submissions. Each stays null until its first callback and is
    /// static, so it outlives the scene.
    /// </summary>
    private static string qString, cString, nString, dString, tString;

    public Text qText, cText, nText, dText, tText, submissionEnd;
    public Image border;
    public Button endButton;
    public Text endButtonText;
    public RectTransform gameInfoPanel;
    public GameObject resendingIndicator;
    private float endTime;

    /// <summary>
    /// Twenty seconds, the longest a resend may run before the monitor gives up.
    /// </summary>
    private System.TimeSpan timeLimit = new System.TimeSpan(0, 0, 20);
    /// <summary>
    /// Holds the RetrySubmission coroutine, so that the monitor can stop it on timeout.
    /// </summary>
    private static Coroutine coroutineRef;
    private bool resending = false;
    private DateTime timeoutTime;

    private void Start()
    {
        screen.On();
        resendingIndicator.SetActive(false);

        // Timing: Animate starts at 1 s, and NextScene fires at 1 + 1.5 + 1 = 3.5 s, after the
        // scale tween and the outro wait have finished.
        if (stage < 5)
        {
            Invoke("Animate", introWaitDuration);
            border.enabled = false;
            endButton.gameObject.SetActive(false);
            Invoke("NextScene", introWaitDuration + scaleDuration + outroWaitDuration);
        }
        else
        {
            border.enabled = true;
            gameInfoPanel.anchoredPosition = new Vector2(0, 110);

            // The partner variant submits each test from here; the research platform's menu
            // submits its own.
            if (AppManager.Instance.menuScene == "AndMeIntro")
            {
                WebSubmission ws = Singleton<WebSubmission>.Instance;
                // All five submissions start at once. Their callbacks can arrive in any order, and
                // each one refreshes the text.
                ws.SubmitDataPDQ(AndMeData.QData(MasterStorage.Instance.ActiveSession), QSuccess, QFail);
                ws.SubmitDataCRT(AndMeData.CRTData(MasterStorage.Instance.ActiveSession), CSuccess, CFail);
                ws.SubmitDataTBT(AndMeData.TBTData(MasterStorage.Instance.ActiveSession), NSuccess, NFail);
                ws.SubmitDataDSS(AndMeData.DSSData(MasterStorage.Instance.ActiveSession), DSuccess, DFail);
                ws.SubmitDataTMT(AndMeData.TMTData(MasterStorage.Instance.ActiveSession), TSuccess, TFail);
            }
        }
    }

    private void SetText()
    {
        // Only the results view fills these labels. TMT time is converted from milliseconds to
        // seconds.
        if (stage == 5)
        {
            qText.text = "Completed";
            cText.text = MasterStorage.Instance.ActiveSession.CRT.CalculatedCorrectResponses.ToString() + " out of " + MasterStorage.Instance.ActiveSession.CRT.TrialCount.ToString();
            nText.text = MasterStorage.Instance.ActiveSession.NBack.CalculatedCorrectResponses.ToString() + " Correct";
            dText.text = MasterStorage.Instance.ActiveSession.DSST.CalculatedCorrectResponses.ToString() + " Complete";
            // Rounded to whole seconds, so 12999 ms shows as 13 seconds.
            tText.text = (Mathf.RoundToInt(MasterStorage.Instance.ActiveSession.TMT.CalculatedTimeCompleteGameInMillisecs / 1000f)).ToString() + " Seconds";

            // While a resend is running and not every test has been sent, neither branch runs, so
            // the message stays as it was.
            if (DataSentOK)
            {
                submissionEnd.text = "Test completed!\nThank you for participating.";
                endButtonText.text = "End Test";
            }
            else if (!resending)
            {
                submissionEnd.text = "Results submission failed.\nPlease check your internet connection and retry.";
                endButtonText.text = "Retry Submission";
            }
        }
    }

    private void Animate()
    {
        RectTransform rt = null;
        // Stages 0 to 4 map to q, c, n, d and t in that order. Start only invokes Animate when
        // stage is below 5.
        if (stage == 0)
            rt = q;
        else if (stage == 1)
            rt = c;
        else if (stage == 2)
            rt = n;
        else if (stage == 3)
            rt = d;
        else if (stage == 4)
            rt = t;

        // Moves the marker to local y 100 and scales it to 1.2 over 1.5 seconds with OutQuad
        // easing.
        rt.DOLocalMoveY(100, scaleDuration).SetEase(easeType);
        rt.DOScale (1.2f, scaleDuration).SetEase(easeType);
    }

    private bool DataSentOK
    {
        get { return qString == dataSent && cString == dataSent && nString == dataSent && dString == dataSent && tString == dataSent; }
    }

    public void NextScene()
    {
        // Stage 0 leads to the questionnaire and every later stage to the instructions scene. The
        // increment happens before the next scene's Start reads stage, so after stage 4 the next
        // visit sees 5.
        if (stage == 0)
        {
            SceneManager.LoadScene("Questionnaire");
        }
        else
        {
            SceneManager.LoadScene("InstructionsScene");
        }

        stage++;
    }

    /// <summary>
    /// The end button: while a partner submission has failed it resends the failed tests, once all
    /// are sent it saves the completed session and goes back to the variant's menu.
    /// </summary>
    public void End()
    {
        // Only the "AndMeIntro" menu retries. Any other menu scene saves and leaves, whatever the
        // statuses are.
        if (!DataSentOK && AppManager.Instance.menuScene == "AndMeIntro")
        {
            resending = true;
            resendingIndicator.SetActive(true);
            // One coroutine resends the failed tests while a second one enforces the time limit.
            coroutineRef = StartCoroutine(RetrySubmission());
            StartCoroutine(RetrySubmissionMonitor());
            return;
        }

        MasterStorage.Instance.SaveCompletedSession();
        // The next session starts again at the questionnaire.
        stage = 0;
        SceneManager.LoadScene(AppManager.Instance.menuScene);
    }

    private IEnumerator RetrySubmissionMonitor()
    {
        // The deadline is set once, 20 seconds after End is pressed.
        timeoutTime = System.DateTime.Now + timeLimit;

        // If every test is sent before the deadline, the loop ends quietly and RetrySubmission
        // does the cleanup itself.
        while (!DataSentOK)
        {
            if (System.DateTime.Now < timeoutTime)
            {
                yield return null;
            }
            else
            {
                // On timeout the resend is stopped, the button comes back, and SetText shows the
                // failure message, because resending is now false.
                StopCoroutine(coroutineRef);
                resending = false;
                resendingIndicator.SetActive(false);
                endButton.gameObject.SetActive(true);
                SetText();
                break;
            }
        }
    }

    private IEnumerator RetrySubmission()
    {
        // Disable button
        endButton.gameObject.SetActive(false);

        // Get web submission ref
        WebSubmission ws = Singleton<WebSubmission>.Instance;

        // Resend submission if required
        if (qString != dataSent)
        {
            ws.SubmitDataPDQ(AndMeData.QData(MasterStorage.Instance.ActiveSession), QSuccess, QFail);

            while (qString != dataSent)
                yield return null;
        }

        // Waits one extra frame between tests.
        yield return null;

        if (cString != dataSent)
        {
            ws.SubmitDataCRT(AndMeData.CRTData(MasterStorage.Instance.ActiveSession), CSuccess, CFail);

            while (cString != dataSent)
                yield return null;
        }

        yield return null;

        if (nString != dataSent)
        {
            ws.SubmitDataTBT(AndMeData.TBTData(MasterStorage.Instance.ActiveSession), NSuccess, NFail);

            while (nString != dataSent)
                yield return null;
        }

        yield return null;

        if (dString != dataSent)
        {
            ws.SubmitDataDSS(AndMeData.DSSData(MasterStorage.Instance.ActiveSession), DSuccess, DFail);

            while (dString != dataSent)
                yield return null;
        }

        yield return null;

        if (tString != dataSent)
        {
            ws.SubmitDataTMT(AndMeData.TMTData(MasterStorage.Instance.ActiveSession), TSuccess, TFail);

            while (tString != dataSent)
                yield return null;
        }

        yield return null;

        // Reached only when all five tests have been sent. It restores the button and shows the
        // completed message.
        resending = false;
        resendingIndicator.SetActive(false);
        endButton.gameObject.SetActive(true);
        SetText();
    }

    /// <summary>
    /// Each success or failure callback records the status for its test and refreshes the text.
    /// </summary>
    private void QSuccess()
    {
        qString = dataSent;
        SetText();
    }

    private void QFail()
    {
        qString = dataSendFailed;
        SetText();
    }

    private void CSuccess()
    {
        cString = dataSent;
        SetText();
    }

    private void CFail()
    {
        cString = dataSendFailed;
        SetText();
    }

    private void NSuccess()
    {
        nString = dataSent;
        SetText();
    }

    private void NFail()
    {
        nString = dataSendFailed;
        SetText();
    }

    private void DSuccess()
    {
        dString = dataSent;
        SetText();
    }

    private void DFail()
    {
        dString = dataSendFailed;
        SetText();
    }

    private void TSuccess()
    {
        tString = dataSent;
        SetText();
    }

    private void TFail()
    {
        tString = dataSendFailed;
        SetText();
    }
}
