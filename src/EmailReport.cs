/*
 * Builds a plain-text report of a patient's stored sessions or game results, turns it into an RTF
 * document with a PNG image from a render texture at the top, and writes it to disk in a location
 * chosen by the running platform. CreateAndSendReport resets the shared state and starts a report
 * coroutine by name. The coroutines append text to the reportBody field using UserInfo,
 * QuestionnaireSummary, DetailedSession and DetailedGame, yielding a frame between entries. Each
 * report coroutine then captures one render texture into the bytes field and calls SendReport,
 * which passes reportBody through ToRtf before writing the file. Order matters: ToRtf reads bytes,
 * so a screenshot must come before SendReport, and DetailedGame picks its layout from the
 * specificGame field, which DetailedSession rewrites before each call.
 */
using System;
using System.IO;
using UnityEngine;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using UnityEngine.UI;

/// <summary>
/// MonoBehaviour that holds the report text, the captured image and the selection state from the
/// start of a report until the file is written. All report coroutines append to the same reportBody
/// field, so two reports running at once would mix their text.
/// </summary>
public class EmailReport : MonoBehaviour
{
    public Camera snapshotCamera;           // Camera used to take snapshot
    public Camera lineCamera;               // Camera used to take snapshot

    private string fileURL;
    private string fileName;
    private string desktopURL;
    private string fileMIMEType = "application/rtf";
    private string reportBody = "";
    private string emailBody = "";
    /// <summary>
    /// Name of the coroutine started when CreateAndSendReport is called with full set to false.
    /// StartCoroutine looks the method up by this name, so it must match one of the IEnumerator
    /// methods below exactly, such as "SevenSession", "SingleSession" or "IndividualGameReport".
    /// </summary>
    [HideInInspector] public string context = "DetailedReport";
    private GameObject progressIndicator;
    private Text progressIndicatorText;

    /// <summary>
    /// Number of newest entries to skip when choosing what to report. A value of 0 ends the
    /// selection at the latest entry, 1 ends it one entry earlier, and so on.
    /// </summary>
    [HideInInspector] public int negativeIndex;
    /// <summary>
    /// Selects the branch in IndividualGameReport and DetailedGame. DetailedSession overwrites it
    /// for each game it prints and leaves it at TMT, so a value set before a session report does
    /// not survive that report.
    /// </summary>
    public AppManager.Games specificGame;

    /// <summary>
    /// Source image for ScreenshotSnapshot, which only the single-session report uses.
    /// </summary>
    public RenderTexture snapshotRenderTexture;
    /// <summary>
    /// Source image for ScreenshotLine, which the detailed, seven-session and single-game reports
    /// use.
    /// </summary>
    public RenderTexture lineRenderTexture;

    const bool unicode = false; // True if using UTF-8 encoding, false if simple ASCII is enough

    /// <summary>
    /// PNG bytes from the latest screenshot. ToRtf embeds them, so a screenshot method must run
    /// before SendReport.
    /// </summary>
    private byte[] bytes;
    /// <summary>
    /// Earliest start and latest completion among the reported entries. CreateAndSendReport resets
    /// both to extreme values so that the first comparison in IndividualGameReport always replaces
    /// them.
    /// </summary>
    private DateTime earliestForFileName;
    private DateTime latestForFileName;

    // Sets up email contents and sets coroutine into motion
    public void CreateAndSendReport(bool full)
    {
        // MaxValue and MinValue make any real timestamp compare earlier or later. For example, a
        // first game started at time T sets earliestForFileName to T, because T < MaxValue.
        earliestForFileName = DateTime.MaxValue;
        latestForFileName = DateTime.MinValue;
        // Reset report contents
        reportBody = string.Empty;
        // Set email message body
        emailBody = "The attached report contains details for " + MasterStorage.Instance.userData.patientCode + " reported at " + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");
        // Build report body
        if (full)
        {
            // The string overload of StartCoroutine resolves the method by name at run time, so
            // the compiler does not catch a name that has no matching method.
            StartCoroutine("DetailedReport");
        }
        else
        {
            StartCoroutine(context);
        }
    }

    /// <summary>
    /// Converts the accumulated text to RTF and writes it to a location that depends on the
    /// platform. It must run after a screenshot method, since ToRtf reads bytes. A platform that
    /// matches none of the branches writes nothing.
    /// </summary>
    void SendReport()
    {
        // reportBody is replaced by its RTF form here. Calling SendReport a second time on the
        // same text would escape and wrap it twice.
        reportBody = ToRtf(reportBody);
            // The timestamp uses dashes and an underscore instead of colons and spaces, which
            // keeps it valid in file names. Two reports saved within the same second get the same
            // name, and File.WriteAllText replaces the earlier file.
            fileName = "THINC_it_" + MasterStorage.Instance.userData.patientCode + "_" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");

            // Only the OSX branch uses this path, so the file lands directly on the desktop
            // without a dialog.
            desktopURL = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + "/" + fileName + ".rtf";
            // Both mobile branches use this path, which points into the app's persistent data
            // folder.
            fileURL = UnityEngine.Application.persistentDataPath + "/" + fileName + ".rtf";

        if (AppManager.PlatformType == AppManager.PlatformTypes.IOS)
        {
            File.WriteAllText(fileURL, reportBody, Encoding.ASCII);
        }
        else if (AppManager.PlatformType == AppManager.PlatformTypes.Android)
        {
            File.WriteAllText(fileURL, reportBody, Encoding.ASCII);
        }
        else if (AppManager.PlatformType == AppManager.PlatformTypes.Windows)
        {
            // On Windows the user picks the location. The dialog suggests fileName and opens in
            // the documents folder.
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Title = AppManager.GetString(Strings.S.SaveReportDialogue);
            dialog.FileName = fileName;
            dialog.DefaultExt = "rtf";
            dialog.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
            // Any result other than OK, such as cancel, skips the write, and the report text is
            // discarded.
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                File.WriteAllText(dialog.FileName, reportBody, Encoding.ASCII);
            }
        }
        else if (AppManager.PlatformType == AppManager.PlatformTypes.OSX)
        {
            File.WriteAllText(desktopURL, reportBody, Encoding.ASCII);
        }
    }

    #region Report Building
    // Coroutine
    private IEnumerator DetailedReport()
    {
        // Full report that fetches every stored session starting from index 0. The header below
        // reads sessions[0] and the last element, so at least one session must exist; otherwise an
        // exception ends the coroutine before any file is written.
        List<SessionStorage> sessions = MasterStorage.Instance.GetSessions(0, MasterStorage.Instance.GetTotalSessionsCount());

        reportBody += Environment.NewLine;
        // The first and last start times come from list order, so they are the earliest and latest
        // only if GetSessions returns sessions chronologically.
        reportBody += "This report contains data from " + sessions.Count + " sessions, from " + sessions[0].TimeStarted + " to " + sessions[sessions.Count - 1].TimeStarted;
        reportBody += Environment.NewLine;

        reportBody += UserInfo(MasterStorage.Instance.userData);

        reportBody += Environment.NewLine;
        reportBody += Environment.NewLine;

        // Caps the figure at seven: 12 sessions print 7, and 4 sessions print 4.
        reportBody += "Graph from last " + (sessions.Count < 7 ? sessions.Count : 7) + " sessions";
        reportBody += Environment.NewLine;
        // Reads every stored questionnaire, counted and fetched with the same RetrievalId, to
        // tally the answers for the summary. This call sits outside any try block, so a failure
        // here stops the whole report.
        var questionnaires = MasterStorage.Instance.GetGameData<QuestionaireStorage>(0, MasterStorage.Instance.GetGameDataCount<QuestionaireStorage>(MasterStorage.RetrievalId.Both), MasterStorage.RetrievalId.Both);
        reportBody += QuestionnaireSummary(questionnaires);

        // Writes one block per session. Each block is wrapped in try, so a session that fails to
        // format prints a placeholder line and the loop moves on to the next one. Yielding after
        // each session spreads a long report over several frames.
        for (int i = 0; i < sessions.Count; i++)
        {
            reportBody += Environment.NewLine;
            reportBody += Environment.NewLine;
            try
            {
                reportBody += DetailedSession(sessions[i]);
            }
            catch
            {
                reportBody += "The data for this session is invalid or corrupt";
                Debug.Log("The data for this session is invalid or corrupt " + i);
            }
            yield return null;
        }

        // Records the span covered by the report: the start of the first session and the
        // completion of the last.
        earliestForFileName = sessions[0].TimeStarted;
        latestForFileName = sessions[sessions.Count - 1].TimeCompleted;

        // One frame passes before the image is read and another before the file is written, which
        // keeps these steps out of the frame that finished the text.
        yield return null;
        ScreenshotLine();
        yield return null;
        SendReport();
    }

    private IEnumerator SevenSession()
    {
        // Selects a window of up to seven sessions that ends negativeIndex entries before the
        // newest. With 10 sessions and negativeIndex 2, the first argument to GetSessions is 10 -
        // 2 - 7 = 1 and the second is 7. With 5 sessions the count drops to 5, and with
        // negativeIndex 0 the first argument becomes 0.
        var sessionAmmount = 7;
        if (MasterStorage.Instance.GetTotalSessionsCount() < 7)
        {
            sessionAmmount = MasterStorage.Instance.GetTotalSessionsCount();
        }
        List<SessionStorage> sessions = MasterStorage.Instance.GetSessions(MasterStorage.Instance.GetTotalSessionsCount() - negativeIndex - sessionAmmount, sessionAmmount);
        
        reportBody += Environment.NewLine;
        // Same header as DetailedReport, but this report has no questionnaire summary.
        reportBody += "This report contains data from " + sessions.Count + " sessions, from " + sessions[0].TimeStarted + " to " + sessions[sessions.Count-1].TimeStarted;
        reportBody += Environment.NewLine;
        
        reportBody += UserInfo(MasterStorage.Instance.userData);

        reportBody += Environment.NewLine;
        reportBody += Environment.NewLine;

        reportBody += "Graph from last " + (sessions.Count < 7 ? sessions.Count : 7) + " sessions";
        reportBody += Environment.NewLine;
        
        // Each session gets the same try-based fallback and per-frame yield as in DetailedReport.
        for (int i = 0; i < sessions.Count; i++)
        {
            reportBody += Environment.NewLine;
            reportBody += Environment.NewLine;    
            try
            {
                reportBody += DetailedSession(sessions[i]);
            }
            catch
            {
                reportBody += "The data for this session is invalid or corrupt";
                Debug.Log("The data for this session is invalid or corrupt " + i);
            }
            yield return null;
        }

        earliestForFileName = sessions[0].TimeStarted;
        latestForFileName = sessions[sessions.Count - 1].TimeCompleted;

        yield return null;
        ScreenshotLine();
        yield return null;
        SendReport();
    }

    private IEnumerator SingleSession()
    {
        // Picks one session counted back from the newest. With 10 sessions and negativeIndex 0,
        // the first argument is 10 - 0 - 1 = 9; with negativeIndex 3 it is 6. Indexing [0]
        // requires that the call returns at least one element.
        SessionStorage session = MasterStorage.Instance.GetSessions(MasterStorage.Instance.GetTotalSessionsCount() - negativeIndex-1, 1)[0];

        reportBody += Environment.NewLine;
        reportBody += "This report contains data for the session completed on " + session.TimeStarted;
        reportBody += Environment.NewLine;
        
        reportBody += UserInfo(MasterStorage.Instance.userData);

        reportBody += Environment.NewLine;
        reportBody += Environment.NewLine;

        reportBody += Environment.NewLine;
        reportBody += Environment.NewLine;

        // There is no loop here, so the single session gets the try-based fallback directly.
        try
        {
            reportBody += DetailedSession(session);
        }
        catch
        {
            reportBody += "The data for this session is invalid or corrupt";
            Debug.Log("The data for this session is invalid or corrupt");
        }
        earliestForFileName = session.TimeStarted;
        latestForFileName = session.TimeCompleted;
        yield return null;
        // Unlike the other reports, this one embeds the snapshot texture instead of the line
        // texture.
        ScreenshotSnapshot();
        yield return null;
        SendReport();
    }

    private IEnumerator IndividualGameReport()
    {
        // Each branch repeats the same steps for one storage type: fetch up to seven results of
        // that game counted back by negativeIndex, write a header and the user block, then write
        // one DetailedGame block per result. A specificGame value that matches no branch leaves
        // reportBody empty, and ToRtf then turns it into an empty file.
        if (specificGame == AppManager.Games.CRT)
        {
            // Uses the same window arithmetic as SevenSession, but over this game's own result
            // count. With 3 CRT results and negativeIndex 0, the count is 3 and the first argument
            // is 3 - 0 - 3 = 0.
            int sessionAmmount = 7;
            if (MasterStorage.Instance.GetGameDataCount<CRTStorage>(MasterStorage.RetrievalId.Both) < 7)
            {
                sessionAmmount = MasterStorage.Instance.GetGameDataCount<CRTStorage>(MasterStorage.RetrievalId.Both);
            }
            List<CRTStorage> gameData = MasterStorage.Instance.GetGameData<CRTStorage>(MasterStorage.Instance.GetGameDataCount<CRTStorage>(MasterStorage.RetrievalId.Both) - negativeIndex - sessionAmmount, sessionAmmount, MasterStorage.RetrievalId.Both);

            reportBody += Environment.NewLine;
            reportBody += "This report contains data from " + gameData.Count + " tests, from " + gameData[0].TimeStarted + " to " + gameData[gameData.Count - 1].TimeStarted;
            reportBody += Environment.NewLine;

            reportBody += UserInfo(MasterStorage.Instance.userData);

            reportBody += Environment.NewLine;
            reportBody += Environment.NewLine;

            for (int i = 0; i < gameData.Count; i++)
            {
                reportBody += Environment.NewLine;
                reportBody += Environment.NewLine;
                try
                {
                    reportBody += DetailedGame(gameData[i]);
                    // The span is tracked per entry rather than taken from the ends of the list,
                    // so results in any order still give the widest span. The update sits inside
                    // the try block, so a result that fails to format is left out of the span.
                    if (gameData[i].TimeStarted < earliestForFileName)
                    {
                        earliestForFileName = gameData[i].TimeStarted;
                    }
                    if (gameData[i].TimeCompleted > latestForFileName)
                    {
                        latestForFileName = gameData[i].TimeCompleted;
                    }
                }
                catch
                {
                    reportBody += "The data for this session is invalid or corrupt";
                    Debug.Log("The data for this session is invalid or corrupt " + i);
                }
                yield return null;
            }
        }
        else if (specificGame == AppManager.Games.NBack)
        {
            // Same steps as the CRT branch, using NBackStorage counts and data.
            int sessionAmmount = 7;
            if (MasterStorage.Instance.GetGameDataCount<NBackStorage>(MasterStorage.RetrievalId.Both) < 7)
            {
                sessionAmmount = MasterStorage.Instance.GetGameDataCount<NBackStorage>(MasterStorage.RetrievalId.Both);
            }
            List<NBackStorage> gameData = MasterStorage.Instance.GetGameData<NBackStorage>(MasterStorage.Instance.GetGameDataCount<NBackStorage>(MasterStorage.RetrievalId.Both) - negativeIndex - sessionAmmount, sessionAmmount, MasterStorage.RetrievalId.Both);

            reportBody += Environment.NewLine;
            reportBody += "This report contains data from " + gameData.Count + " tests, from " + gameData[0].TimeStarted + " to " + gameData[gameData.Count - 1].TimeStarted;
            reportBody += Environment.NewLine;

            reportBody += UserInfo(MasterStorage.Instance.userData);

            reportBody += Environment.NewLine;
            reportBody += Environment.NewLine;

            for (int i = 0; i < gameData.Count; i++)
            {
                reportBody += Environment.NewLine;
                reportBody += Environment.NewLine;
                try
                {
                    reportBody += DetailedGame(gameData[i]);
                    if (gameData[i].TimeStarted < earliestForFileName)
                    {
                        earliestForFileName = gameData[i].TimeStarted;
                    }
                    if (gameData[i].TimeCompleted > latestForFileName)
                    {
                        latestForFileName = gameData[i].TimeCompleted;
                    }
                }
                catch
                {
                    reportBody += "The data for this session is invalid or corrupt";
                    Debug.Log("The data for this session is invalid or corrupt " + i);
                }
                yield return null;
            }
        }
        else if (specificGame == AppManager.Games.DSST)
        {
            // Same steps as the CRT branch, using DSSTStorage counts and data.
            int sessionAmmount = 7;
            if (MasterStorage.Instance.GetGameDataCount<DSSTStorage>(MasterStorage.RetrievalId.Both) < 7)
            {
                sessionAmmount = MasterStorage.Instance.GetGameDataCount<DSSTStorage>(MasterStorage.RetrievalId.Both);
            }
            List<DSSTStorage> gameData = MasterStorage.Instance.GetGameData<DSSTStorage>(MasterStorage.Instance.GetGameDataCount<DSSTStorage>(MasterStorage.RetrievalId.Both) - negativeIndex - sessionAmmount, sessionAmmount, MasterStorage.RetrievalId.Both);

            reportBody += Environment.NewLine;
            reportBody += "This report contains data from " + gameData.Count + " tests, from " + gameData[0].TimeStarted + " to " + gameData[gameData.Count - 1].TimeStarted;
            reportBody += Environment.NewLine;

            reportBody += UserInfo(MasterStorage.Instance.userData);

            reportBody += Environment.NewLine;
            reportBody += Environment.NewLine;

            for (int i = 0; i < gameData.Count; i++)
            {
                reportBody += Environment.NewLine;
                reportBody += Environment.NewLine;
                try
                {
                    reportBody += DetailedGame(gameData[i]);
                    if (gameData[i].TimeStarted < earliestForFileName)
                    {
                        earliestForFileName = gameData[i].TimeStarted;
                    }
                    if (gameData[i].TimeCompleted > latestForFileName)
                    {
                        latestForFileName = gameData[i].TimeCompleted;
                    }
                }
                catch
                {
                    reportBody += "The data for this session is invalid or corrupt";
                    Debug.Log("The data for this session is invalid or corrupt " + i);
                }
                yield return null;
            }
        }
        else if (specificGame == AppManager.Games.TMT)
        {
            // Same steps as the CRT branch, using TMTStorage counts and data.
            int sessionAmmount = 7;
            if (MasterStorage.Instance.GetGameDataCount<TMTStorage>(MasterStorage.RetrievalId.Both) < 7)
            {
                sessionAmmount = MasterStorage.Instance.GetGameDataCount<TMTStorage>(MasterStorage.RetrievalId.Both);
            }
            List<TMTStorage> gameData = MasterStorage.Instance.GetGameData<TMTStorage>(MasterStorage.Instance.GetGameDataCount<TMTStorage>(MasterStorage.RetrievalId.Both) - negativeIndex - sessionAmmount, sessionAmmount, MasterStorage.RetrievalId.Both);

            reportBody += Environment.NewLine;
            reportBody += "This report contains data from " + gameData.Count + " tests, from " + gameData[0].TimeStarted + " to " + gameData[gameData.Count - 1].TimeStarted;
            reportBody += Environment.NewLine;

            reportBody += UserInfo(MasterStorage.Instance.userData);

            reportBody += Environment.NewLine;
            reportBody += Environment.NewLine;

            for (int i = 0; i < gameData.Count; i++)
            {
                reportBody += Environment.NewLine;
                reportBody += Environment.NewLine;
                try
                {
                    reportBody += DetailedGame(gameData[i]);
                    if (gameData[i].TimeStarted < earliestForFileName)
                    {
                        earliestForFileName = gameData[i].TimeStarted;
                    }
                    if (gameData[i].TimeCompleted > latestForFileName)
                    {
                        latestForFileName = gameData[i].TimeCompleted;
                    }
                }
                catch
                {
                    reportBody += "The data for this session is invalid or corrupt";
                    Debug.Log("The data for this session is invalid or corrupt " + i);
                }
                yield return null;
            }
        }
        else if (specificGame == AppManager.Games.Questionnaire)
        {
            // Same steps as the CRT branch for questionnaires. DetailedGame reads five trials by
            // position from each questionnaire, so a shorter one falls into the catch block.
            int sessionAmmount = 7;
            if (MasterStorage.Instance.GetGameDataCount<QuestionaireStorage>(MasterStorage.RetrievalId.Both) < 7)
            {
                sessionAmmount = MasterStorage.Instance.GetGameDataCount<QuestionaireStorage>(MasterStorage.RetrievalId.Both);
            }
            var gameData = MasterStorage.Instance.GetGameData<QuestionaireStorage>(MasterStorage.Instance.GetGameDataCount<QuestionaireStorage>(MasterStorage.RetrievalId.Both) - negativeIndex - sessionAmmount, sessionAmmount, MasterStorage.RetrievalId.Both);

            reportBody += Environment.NewLine;
            reportBody += "This report contains data from " + gameData.Count + " tests, from " + gameData[0].TimeStarted + " to " + gameData[gameData.Count - 1].TimeStarted;
            reportBody += Environment.NewLine;

            reportBody += UserInfo(MasterStorage.Instance.userData);

            reportBody += Environment.NewLine;
            reportBody += Environment.NewLine;

            for (int i = 0; i < gameData.Count; i++)
            {
                reportBody += Environment.NewLine;
                reportBody += Environment.NewLine;
                try
                {
                    reportBody += DetailedGame(gameData[i]);
                    if (gameData[i].TimeStarted < earliestForFileName)
                    {
                        earliestForFileName = gameData[i].TimeStarted;
                    }
                    if (gameData[i].TimeCompleted > latestForFileName)
                    {
                        latestForFileName = gameData[i].TimeCompleted;
                    }
                }
                catch
                {
                    reportBody += "The data for this session is invalid or corrupt";
                    Debug.Log("The data for this session is invalid or corrupt " + i);
                }
                yield return null;
            }
        }
        // This point is reached after any branch, including when no branch matched.
        yield return null;
        ScreenshotLine();
        yield return null;
        SendReport();
    }
    #endregion

    #region Summary Building

    /// <summary>
    /// Builds the patient block, one labelled line per field. Str turns null text fields into empty
    /// strings, so a missing value prints as a blank after its label.
    /// </summary>
    string UserInfo(UserStorage user)
    {
        string output = string.Empty;
        output += "Patient Code: " + Str(user.patientCode);
        output += Environment.NewLine;
        output += "Age: " + Str(user.age.ToString());
        output += Environment.NewLine;
        // Only two values are possible here: true prints Male and false prints Female.
        output += "Gender: " + (user.male ? "Male" : "Female");
        output += Environment.NewLine;
        // The value goes through bool.ToString, so it prints as True or False.
        output += "LeftHanded: " + (user.leftHanded.ToString());
        output += Environment.NewLine;
        output += "Education Level: " + Str(user.educationLevel);
        output += Environment.NewLine;
        output += "Location: " + Str(user.location);
        output += Environment.NewLine;
        output += "Notes: " + Str(user.notes);
        output += Environment.NewLine;

        return output;
    }

    /// <summary>
    /// Counts how often each of five answers was given to each of the five questions across all
    /// questionnaires. It then prints the counts per question, followed by totals per answer. Every
    /// questionnaire must hold at least five trials, because positions 0 to 4 are read directly.
    /// </summary>
    string QuestionnaireSummary(List<QuestionaireStorage> questionnaires)
    {
        // tmp1 to tmp5 hold the counts for questions 1 to 5. Positions 0 to 4 in each list stand
        // for Never, Rarely, Sometimes, Often and VeryOften.
        var tmp1 = new List<int>();
        for (int i = 0; i < 5; i++)
        {
            tmp1.Add(0);
        }
        var tmp2 = new List<int>();
        for (int i = 0; i < 5; i++)
        {
            tmp2.Add(0);
        }
        var tmp3 = new List<int>();
        for (int i = 0; i < 5; i++)
        {
            tmp3.Add(0);
        }
        var tmp4 = new List<int>();
        for (int i = 0; i < 5; i++)
        {
            tmp4.Add(0);
        }
        var tmp5 = new List<int>();
        for (int i = 0; i < 5; i++)
        {
            tmp5.Add(0);
        }

        // For example, two questionnaires whose first answers are Never and Often give tmp1 = [1,
        // 0, 0, 1, 0]. An answer id other than the five listed is not counted, so a question's
        // counts can add up to fewer than the number of questionnaires.
        for (int i = 0; i < questionnaires.Count; i++)
        {
            for (int j = 0; j < 5; j++)
            {
                if (j == 0)
                {
                    if (questionnaires[i].Trials[j].Id == QuestionaireStorage.AnswerId.Never)
                        tmp1[0]++;
                    else if (questionnaires[i].Trials[j].Id == QuestionaireStorage.AnswerId.Rarely)
                        tmp1[1]++;
                    else if (questionnaires[i].Trials[j].Id == QuestionaireStorage.AnswerId.Sometimes)
                        tmp1[2]++;
                    else if (questionnaires[i].Trials[j].Id == QuestionaireStorage.AnswerId.Often)
                        tmp1[3]++;
                    else if (questionnaires[i].Trials[j].Id == QuestionaireStorage.AnswerId.VeryOften)
                        tmp1[4]++;
                }
                else if (j == 1)
                {
                    if (questionnaires[i].Trials[j].Id == QuestionaireStorage.AnswerId.Never)
                        tmp2[0]++;
                    else if (questionnaires[i].Trials[j].Id == QuestionaireStorage.AnswerId.Rarely)
                        tmp2[1]++;
                    else if (questionnaires[i].Trials[j].Id == QuestionaireStorage.AnswerId.Sometimes)
                        tmp2[2]++;
                    else if (questionnaires[i].Trials[j].Id == QuestionaireStorage.AnswerId.Often)
                        tmp2[3]++;
                    else if (questionnaires[i].Trials[j].Id == QuestionaireStorage.AnswerId.VeryOften)
                        tmp2[4]++;
                }
                else if (j == 2)
                {
                    if (questionnaires[i].Trials[j].Id == QuestionaireStorage.AnswerId.Never)
                        tmp3[0]++;
                    else if (questionnaires[i].Trials[j].Id == QuestionaireStorage.AnswerId.Rarely)
                        tmp3[1]++;
                    else if (questionnaires[i].Trials[j].Id == QuestionaireStorage.AnswerId.Sometimes)
                        tmp3[2]++;
                    else if (questionnaires[i].Trials[j].Id == QuestionaireStorage.AnswerId.Often)
                        tmp3[3]++;
                    else if (questionnaires[i].Trials[j].Id == QuestionaireStorage.AnswerId.VeryOften)
                        tmp3[4]++;
                }
                else if (j == 3)
                {
                    if (questionnaires[i].Trials[j].Id == QuestionaireStorage.AnswerId.Never)
                        tmp4[0]++;
                    else if (questionnaires[i].Trials[j].Id == QuestionaireStorage.AnswerId.Rarely)
                        tmp4[1]++;
                    else if (questionnaires[i].Trials[j].Id == QuestionaireStorage.AnswerId.Sometimes)
                        tmp4[2]++;
                    else if (questionnaires[i].Trials[j].Id == QuestionaireStorage.AnswerId.Often)
                        tmp4[3]++;
                    else if (questionnaires[i].Trials[j].Id == QuestionaireStorage.AnswerId.VeryOften)
                        tmp4[4]++;
                }
                else if (j == 4)
                {
                    if (questionnaires[i].Trials[j].Id == QuestionaireStorage.AnswerId.Never)
                        tmp5[0]++;
                    else if (questionnaires[i].Trials[j].Id == QuestionaireStorage.AnswerId.Rarely)
                        tmp5[1]++;
                    else if (questionnaires[i].Trials[j].Id == QuestionaireStorage.AnswerId.Sometimes)
                        tmp5[2]++;
                    else if (questionnaires[i].Trials[j].Id == QuestionaireStorage.AnswerId.Often)
                        tmp5[3]++;
                    else if (questionnaires[i].Trials[j].Id == QuestionaireStorage.AnswerId.VeryOften)
                        tmp5[4]++;
                }
            }
        }
        // The output follows a fixed order: a question line, then its five counts, repeated for
        // all five questions before the totals.
        string answers = string.Empty;
        answers += Environment.NewLine;
        answers += "PDQ-5D Summary";
        answers += Environment.NewLine;
        answers += "During the past 7 days, how often did you...";
        answers += Environment.NewLine;
        answers += "Have trouble getting things organised?";
        answers += Environment.NewLine;
        answers += "Never in the past 7 days: " + Str(tmp1[0].ToString());
        answers += Environment.NewLine;
        answers += "Rarely (once or twice): " + Str(tmp1[1].ToString());
        answers += Environment.NewLine;
        answers += "Sometimes (3 to 5 times): " + Str(tmp1[2].ToString());
        answers += Environment.NewLine;
        answers += "Often (about once a day): " + Str(tmp1[3].ToString());
        answers += Environment.NewLine;
        answers += "Very often (more than once a day): " + Str(tmp1[4].ToString());
        answers += Environment.NewLine;
        answers += "Have trouble concerntrating on what you were reading?";
        answers += Environment.NewLine;
        answers += "Never in the past 7 days: " + Str(tmp2[0].ToString());
        answers += Environment.NewLine;
        answers += "Rarely (once or twice): " + Str(tmp2[1].ToString());
        answers += Environment.NewLine;
        answers += "Sometimes (3 to 5 times): " + Str(tmp2[2].ToString());
        answers += Environment.NewLine;
        answers += "Often (about once a day): " + Str(tmp2[3].ToString());
        answers += Environment.NewLine;
        answers += "Very often (more than once a day): " + Str(tmp2[4].ToString());
        answers += Environment.NewLine;
        answers += "Forget the date unless you looked it up?";
        answers += Environment.NewLine;
        answers += "Never in the past 7 days: " + Str(tmp3[0].ToString());
        answers += Environment.NewLine;
        answers += "Rarely (once or twice): " + Str(tmp3[1].ToString());
        answers += Environment.NewLine;
        answers += "Sometimes (3 to 5 times): " + Str(tmp3[2].ToString());
        answers += Environment.NewLine;
        answers += "Often (about once a day): " + Str(tmp3[3].ToString());
        answers += Environment.NewLine;
        answers += "Very often (more than once a day): " + Str(tmp3[4].ToString());
        answers += Environment.NewLine;
        answers += "Forget what you talked about after a telephone conversation?";
        answers += Environment.NewLine;
        answers += "Never in the past 7 days: " + Str(tmp4[0].ToString());
        answers += Environment.NewLine;
        answers += "Rarely (once or twice): " + Str(tmp4[1].ToString());
        answers += Environment.NewLine;
        answers += "Sometimes (3 to 5 times): " + Str(tmp4[2].ToString());
        answers += Environment.NewLine;
        answers += "Often (about once a day): " + Str(tmp4[3].ToString());
        answers += Environment.NewLine;
        answers += "Very often (more than once a day): " + Str(tmp4[4].ToString());
        answers += Environment.NewLine;
        answers += "Feel like your mind went totally blank?";
        answers += Environment.NewLine;
        answers += "Never in the past 7 days: " + Str(tmp5[0].ToString());
        answers += Environment.NewLine;
        answers += "Rarely (once or twice): " + Str(tmp5[1].ToString());
        answers += Environment.NewLine;
        answers += "Sometimes (3 to 5 times): " + Str(tmp5[2].ToString());
        answers += Environment.NewLine;
        answers += "Often (about once a day): " + Str(tmp5[3].ToString());
        answers += Environment.NewLine;
        answers += "Very often (more than once a day): " + Str(tmp5[4].ToString());
        answers += Environment.NewLine;
        // Each total adds one answer position across all five questions. With tmp1 = [1, 0, 0, 1,
        // 0] and the other lists all zero, Never totals 1 and Often totals 1.
        answers += "Total";
        answers += Environment.NewLine;
        answers += "Never in the past 7 days: " + Str((tmp1[0] + tmp2[0] + tmp3[0] + tmp4[0] + tmp5[0]).ToString());
        answers += Environment.NewLine;
        answers += "Rarely (once or twice): " + Str((tmp1[1] + tmp2[1] + tmp3[1] + tmp4[1] + tmp5[1]).ToString());
        answers += Environment.NewLine;
        answers += "Sometimes (3 to 5 times): " + Str((tmp1[2] + tmp2[2] + tmp3[2] + tmp4[2] + tmp5[2]).ToString());
        answers += Environment.NewLine;
        answers += "Often (about once a day): " + Str((tmp1[3] + tmp2[3] + tmp3[3] + tmp4[3] + tmp5[3]).ToString());
        answers += Environment.NewLine;
        answers += "Very often (more than once a day): " + Str((tmp1[4] + tmp2[4] + tmp3[4] + tmp4[4] + tmp5[4]).ToString());
        answers += Environment.NewLine;

        return answers;
    }

    /// <summary>
    /// Prints a session heading and its four game scores, then a detailed block for the
    /// questionnaire and for each game. specificGame is set before every DetailedGame call because
    /// DetailedGame chooses its layout and cast from that field, not from the object's type. A
    /// stale value would cast to the wrong storage class and throw, and the callers' catch turns
    /// that into the placeholder line.
    /// </summary>
    string DetailedSession(SessionStorage session)
    {
        var output = string.Empty;
        output += Str("Session dated " + session.TimeCompleted.ToString());
        output += Environment.NewLine;
        // Reads CalculatedScore on all four games, so a session whose game storage is missing
        // throws here and the whole session prints as invalid.
        output += "CRT: " + session.CRT.CalculatedScore + "  NBack: " + session.NBack.CalculatedScore + "  DSST: " + session.DSST.CalculatedScore + "  TMT: " + session.TMT.CalculatedScore;
        output += Environment.NewLine;

        specificGame = AppManager.Games.Questionnaire;
        output += DetailedGame(session.Questionaire);

        specificGame = AppManager.Games.CRT;
        output += DetailedGame(session.CRT);

        specificGame = AppManager.Games.NBack;
        output += DetailedGame(session.NBack);

        specificGame = AppManager.Games.DSST;
        output += DetailedGame(session.DSST);

        specificGame = AppManager.Games.TMT;
        output += DetailedGame(session.TMT);

        return output;
    }

    /// <summary>
    /// Formats one stored result according to specificGame. Each branch casts the argument to the
    /// matching storage type, writes a heading with completion time, score, version and language,
    /// then writes one block per trial numbered from 0. When specificGame matches no branch, only
    /// the two closing newlines are returned.
    /// </summary>
    string DetailedGame(AbstractStorage gameStorage)
    {
        string output = string.Empty;
        if (specificGame == AppManager.Games.CRT)
        {
            CRTStorage tempcrt = (CRTStorage)gameStorage;
            output += "CRT " + Str(tempcrt.TimeCompleted.ToString());
            output += Environment.NewLine;
            output += "Score: " + Str(tempcrt.CalculatedScore.ToString());
            output += Environment.NewLine;
            // Platform shows the device generating the report now; it is not read from the stored
            // result.
            output += "Platform: " + Str(AppManager.PlatformType.ToString());
            output += Environment.NewLine;
            output += "App Version: " + Str(tempcrt.bundleVersion);
            output += Environment.NewLine;
            output += "Language: " + Str(tempcrt.language);
            output += Environment.NewLine;
            output += Environment.NewLine;
            for (int j = 0; j < tempcrt.Trials.Count; j++)
            {
                output += "Trial: " + j;
                output += Environment.NewLine;
                output += "Imperative signal: " + Str(tempcrt.Trials[j].ImperativeSignal.ToString());
                output += Environment.NewLine;
                output += "Imperative signal position: " + Str(tempcrt.Trials[j].ImperativeSignalPosition.ToString());
                output += Environment.NewLine;
                output += "Inter-stimulus interval from previous to this in milisecs: " + Str(tempcrt.Trials[j].InterStimulusIntervalFromPreviousToThisInMilisecs.ToString());
                output += Environment.NewLine;
                output += "Latency in milisecs: " + Str(tempcrt.Trials[j].LatencyInMilisecs.ToString());
                output += Environment.NewLine;
                output += "Response: " + Str(tempcrt.Trials[j].Response.ToString());
                output += Environment.NewLine;
                output += Environment.NewLine;
            }
        }
        else if (specificGame == AppManager.Games.NBack)
        {
            NBackStorage tempnback = (NBackStorage)gameStorage;
            output += "NBack " + Str(tempnback.TimeCompleted.ToString());
            output += Environment.NewLine;
            output += "Score: " + Str(tempnback.CalculatedScore.ToString());
            output += Environment.NewLine;
            output += "Platform: " + Str(AppManager.PlatformType.ToString());
            output += Environment.NewLine;
            output += "App Version: " + Str(tempnback.bundleVersion);
            output += Environment.NewLine;
            output += "Language: " + Str(tempnback.language);
            output += Environment.NewLine;
            output += Environment.NewLine;
            for (int j = 0; j < tempnback.Trials.Count; j++)
            {
                output += "Trial: " + j;
                output += Environment.NewLine;
                output += "Latency in miliseconds: " + Str(tempnback.Trials[j].LatencyInMilisecs.ToString());
                output += Environment.NewLine;
                // A null or empty response or stimulus prints as None rather than as a blank.
                output += "Response: " + Str(string.IsNullOrEmpty(tempnback.Trials[j].Response) ? "None" : tempnback.Trials[j].Response);
                output += Environment.NewLine;
                output += "Stimulus: " + Str(string.IsNullOrEmpty(tempnback.Trials[j].Stimulus) ? "None" : tempnback.Trials[j].Stimulus);
                output += Environment.NewLine;
                output += "Input: " + Str(tempnback.Trials[j].inputType.ToString());
                output += Environment.NewLine;
                output += Environment.NewLine;

            }
        }
        else if (specificGame == AppManager.Games.TMT)
        {
            TMTStorage temptmt = (TMTStorage)gameStorage;
            output += "TMT " + Str(temptmt.TimeCompleted.ToString());
            output += Environment.NewLine;
            output += "Score: " + Str(temptmt.CalculatedScore.ToString());
            output += Environment.NewLine;
            output += "Platform: " + Str(AppManager.PlatformType.ToString());
            output += Environment.NewLine;
            output += "App Version: " + Str(temptmt.bundleVersion);
            output += Environment.NewLine;
            output += "Language: " + Str(temptmt.language);
            output += Environment.NewLine;
            output += Environment.NewLine;
            for (int j = 0; j < temptmt.Trials.Count; j++)
            {
                output += "Trial: " + j;
                output += Environment.NewLine;
                output += "Errors: " + Str(temptmt.Trials[j].WrongNodes.ToString());
                output += Environment.NewLine;
                output += "Lost contacts: " + Str(temptmt.Trials[j].LostContacts.ToString());
                output += Environment.NewLine;
                output += "Transition time in miliseconds: " + Str(temptmt.Trials[j].TransitionTimeInMilisecs.ToString());
                output += Environment.NewLine;
                output += "Input: " + Str(temptmt.Trials[j].inputType.ToString());
                output += Environment.NewLine;
                output += Environment.NewLine;

            }
        }
        else if (specificGame == AppManager.Games.DSST)
        {
            DSSTStorage tempdsst = (DSSTStorage)gameStorage;
            output += "DSST " + Str(tempdsst.TimeCompleted.ToString());
            output += Environment.NewLine;
            output += "Score: " + Str(tempdsst.CalculatedScore.ToString());
            output += Environment.NewLine;
            output += "Platform: " + Str(AppManager.PlatformType.ToString());
            output += Environment.NewLine;
            output += "App Version: " + Str(tempdsst.bundleVersion);
            output += Environment.NewLine;
            output += "Language: " + Str(tempdsst.language);
            output += Environment.NewLine;
            output += Environment.NewLine;
            for (int j = 0; j < tempdsst.Trials.Count; j++)
            {
                output += "Trial: " + j;
                output += Environment.NewLine;
                output += "Completion time in milisecs: " + Str(tempdsst.Trials[j].CompletionTimeInMilisecs.ToString());
                output += Environment.NewLine;
                output += "Errors: " + Str(tempdsst.Trials[j].Errors.ToString());
                output += Environment.NewLine;
                output += "Imperative: " + Str(tempdsst.Trials[j].inputType.ToString());
                output += Environment.NewLine;
                output += "Input: " + Str(tempdsst.Trials[j].inputType.ToString());
                output += Environment.NewLine;
                output += Environment.NewLine;
            }
        }
        else if (specificGame == AppManager.Games.Questionnaire)
        {
            // The questionnaire layout has no platform line and no loop; it reads exactly five
            // trials by position.
            QuestionaireStorage tempPdq = (QuestionaireStorage)gameStorage;
            output += "PDQ-5D " + Str(tempPdq.TimeCompleted.ToString());
            output += Environment.NewLine;
            output += "Score: " + Str(tempPdq.Score.ToString());
            output += Environment.NewLine;
            output += "App Version: " + Str(tempPdq.bundleVersion);
            output += Environment.NewLine;
            output += "Language: " + Str(tempPdq.language);
            output += Environment.NewLine;
            output += Environment.NewLine;
            output += "Question 1: " + Str(tempPdq.Trials[0].Id.ToString());
            output += Environment.NewLine;
            output += "Question 2: " + Str(tempPdq.Trials[1].Id.ToString());
            output += Environment.NewLine;
            output += "Question 3: " + Str(tempPdq.Trials[2].Id.ToString());
            output += Environment.NewLine;
            output += "Question 4: " + Str(tempPdq.Trials[3].Id.ToString());
            output += Environment.NewLine;
            output += "Question 5: " + Str(tempPdq.Trials[4].Id.ToString());
            output += Environment.NewLine;
            output += Environment.NewLine;
        }
        // Appended after every branch, so consecutive blocks are separated by blank lines.
        output += Environment.NewLine;
        output += Environment.NewLine;
        return output;
    }

    #endregion

    #region Report Generation Services

    /// <summary>
    /// Copies the line render texture into the bytes field as PNG. ReadPixels copies from whatever
    /// RenderTexture.active is, which is why the texture is made active before reading. The RGB24
    /// format keeps no alpha channel.
    /// </summary>
    void ScreenshotLine()
    {
        RenderTexture renderTexture = lineRenderTexture;
        // Set the supplied RenderTexture as the active one
        RenderTexture.active = renderTexture;

        // Create a new Texture2D and read the RenderTexture image into it
        Texture2D tex = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.RGB24, false);
        // Reads the full area from the origin into the new texture at 0,0. The texture was created
        // with the render texture's size, so the rectangle covers the whole image.
        tex.ReadPixels(new Rect(0, 0, tex.width, tex.height), 0, 0, false);
        tex.Apply();

        // Restore previously active render texture
        RenderTexture.active = null;

        // Get the raw bytes for the screenshot
        bytes = tex.EncodeToPNG();
        // The temporary Texture2D is released right away; only the encoded bytes are kept.
        Destroy(tex);
    }

    /// <summary>
    /// Same steps as ScreenshotLine but reads the snapshot render texture, which only the
    /// single-session report uses.
    /// </summary>
    void ScreenshotSnapshot()
    {
        RenderTexture renderTexture = snapshotRenderTexture;
        // Set the supplied RenderTexture as the active one
        RenderTexture.active = renderTexture;

        // Create a new Texture2D and read the RenderTexture image into it
        Texture2D tex = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.RGB24, false);
        tex.ReadPixels(new Rect(0, 0, tex.width, tex.height), 0, 0, false);
        tex.Apply();

        // Restore previously active render texture
        RenderTexture.active = null;

        // Get the raw bytes for the screenshot
        bytes = tex.EncodeToPNG();
        Destroy(tex);
    }

    #endregion
    /// <summary>
    /// Rewrites the progress label about once a second with zero to three trailing dots.
    /// Time.timeSinceLevelLoad % 3 lies in [0, 3), and the loop adds one dot for each integer below
    /// that value: 0.0 gives none, 0.4 gives one, 1.4 gives two and 2.5 gives three. The loop never
    /// ends by itself, and progressIndicatorText must be set before the coroutine starts.
    /// </summary>
    IEnumerator UpdateProgressText()
    {
        while (true)
        {
            progressIndicatorText.text = "Generating Report \n Please Wait";
            float tempdot = Time.timeSinceLevelLoad % 3f;
            for (int i = 0; i < tempdot; i++)
            {
                progressIndicatorText.text += ".";
            }
            yield return new WaitForSeconds(1.0f);
        }
    }

    #region String_Encoding_Stuff
    /// <summary>
    /// It converts any plain text to RTF, with the captured screenshot embedded at the top.
    /// </summary>
    public string ToRtf(string plainText)
    {
        // Empty text returns an empty string without reading bytes, so no image is written either.
        if (string.IsNullOrEmpty(plainText)) return "";

        // double up on backslashes and such
        string rep = plainText.Replace(@"\", @"\\").Replace("{", @"\{").Replace("}", @"\}");

        // BitConverter.ToString gives hex pairs separated by dashes, so the bytes AB and CD become
        // "AB-CD". Removing the dashes yields the continuous hex digits that \hex expects. bytes
        // must already be set, since this call throws on null.
        string bytesString = BitConverter.ToString(bytes, 0).Replace("-", string.Empty);

        // The picture group declares PNG data, a picture size through \picw and \pich, and a
        // display size in twips through \picwgoal and \pichgoal. These sizes are fixed here and
        // are not taken from the render texture's dimensions.
        string pictureImage = @"{\pict\pngblip\picw" + 1024 + @"\pich" + 512 + @"\picwgoal" + 10000 + @"\pichgoal" + 5000 + @"\hex " + bytesString + @"}";
        // Document header: RTF version 1, the ANSI character set with a declared code page, a font
        // table whose single entry f0 is the default, and a paragraph start, followed by the
        // image.
        string start = @"{\rtf1\" + "ansi\\ansicpg1250" + @"\deff0{\fonttbl\f0\fswiss Helvetica;}\f0\pard " + pictureImage;

        // Each newline becomes a \par paragraph break, and the final brace closes the group opened
        // by {\rtf1. This replacement runs after escaping, so the backslash in the inserted \par
        // is not doubled.
        return (start + rep.Replace(Environment.NewLine, "\\par\r\n ") + " }");
    }
    #endregion
    #region Helper Functions
    /// <summary>
    /// Maps null to an empty string and returns any other input unchanged; the report builders pass
    /// every printed value through it.
    /// </summary>
    public static string Str(string input)
    {
        return (input == null) ? string.Empty : input;
    }
    #endregion
}
