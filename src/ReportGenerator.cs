/*
 * Gathers a patient's stored test results into reports. Before any export it checks that the user
 * details required on the current platform are filled in and that session data exists; if either
 * check fails it shows a popup on the active screen and stops. Full reports are handed to an
 * EmailReport component on the same object, after the static context, negativeIndex and
 * specificGame are copied into it. CSV export builds text from the same static selection (one
 * session, a seven-session window, the current session, one game or the whole history), writes it
 * to the persistent data folder, then moves it to where the user chooses in a save dialog. Other
 * screens, such as SessionTab, set the static fields before an export button calls in.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Networking;
using System.Text;
using System.Net.Mail;

using UnityEngine.SceneManagement;
using System.Net.Mime;

using System.Windows.Forms;

public class ReportGenerator : MonoBehaviour
{
    /// <summary>
    /// Chooses which layout CreateCSV writes and which check CheckSessionDataIsAvailable makes. It
    /// is compared by exact string against "SingleSession", "SevenSession", "CurrentSession",
    /// "AndMe" and "IndividualGameReport". Any other value, such as this default, with full false
    /// falls through to the history branch, where no game block qualifies, so the CSV holds only
    /// the user-data block.
    /// </summary>
    public static string context = "DetailedReport"; //SevenSession, SingleSession, CurrentSession, DetailedReport
    /// <summary>
    /// Number of sessions to step back from the end of the stored list when choosing a single or
    /// seven-session window. At 0 the window ends at the last stored session. SessionTab stores the
    /// negation of its sessionsIndex here.
    /// </summary>
    public static int negativeIndex = 0;
    /// <summary>
    /// Game used by the "IndividualGameReport" and "AndMe" layouts; the other contexts ignore it.
    /// </summary>
    public static AppManager.Games specificGame = AppManager.Games.CRT;

    public Camera snapshotCamera;
    public Camera lineCamera;

    string fileURL;
    string fileName;

    string desktopURL;

    GameObject progressIndicator;
    Text progressIndicatorText;

    public Animator userDataPopup;
    public Animator sessionDataPopup;
    public Animator userDataPopupAdvanced;
    public Animator sessionDataPopupAdvanced;

    public Text userDataPopupText;
    public Text userDataPopupOK;
    public Text userDataPopupAdvancedText;
    public Text userDataPopupAdvancedOK;

    public Text notEnoughDataText;
    public Text notEnoughDataText2;
    public Text notEnoughDataText3;

    public RenderTexture snapshotRenderTexture;
    public RenderTexture lineRenderTexture;

    /// <summary>
    /// Fetched from this same GameObject on each CreateAndSendReport call, so an EmailReport
    /// component must sit beside this one.
    /// </summary>
    private EmailReport emailReport;

    /// <summary>
    /// The user-detail check runs first and shows its own popup on failure, so session data is only
    /// checked once the details are complete.
    /// </summary>
    public void CreateAndSendReport(bool full)
    {
        if (!CheckUserDetails())
            return;
        if (!CheckSessionDataIsAvailable())
            return;

        // The selection fields are copied just before the call, so the report reflects their
        // values at the moment of the request and not at any later change.
        emailReport = GetComponent<EmailReport>();
        emailReport.specificGame = specificGame;
        emailReport.context = context;
        emailReport.negativeIndex = negativeIndex;
        emailReport.CreateAndSendReport(full);
    }

    /// <summary>
    /// Loops until the coroutine is stopped or its GameObject is deactivated or destroyed. Each
    /// second it resets the label to the localized text plus one dot for each whole number below
    /// (time since scene load mod 3). At 4.5 s the progress value is 1.5, so i = 0 and 1 pass the
    /// test and two dots are shown. The dot count therefore ranges from 0 to 3.
    /// </summary>
    IEnumerator UpdateProgressText()
    {
        while(true)
        {
            progressIndicatorText.text = AppManager.GetString(Strings.S.GeneratingReport);
            float progress = Time.timeSinceLevelLoad % 3;
            for(int i = 0; i<progress; i++)
            {
                progressIndicatorText.text += ".";
            }
            yield return new WaitForSeconds(1);
        }
    }
    /// <summary>
    /// Collects the localized names of the missing required fields into one string. The patient
    /// code is checked on every platform; the physician email is checked only on iOS and Android.
    /// An empty result means every required field is present. Otherwise the list is appended to the
    /// "missing information" message in the popup that belongs to the current screen. On any screen
    /// other than those two, no popup appears, but false is still returned.
    /// </summary>
    internal bool CheckUserDetails()
    {
        string returnString = string.Empty;

        if(string.IsNullOrEmpty(MasterStorage.Instance.userData.patientCode))
        {
            returnString += AppManager.GetString(Strings.S.PatientCode) + "\n";
        }

        if(AppManager.PlatformType == AppManager.PlatformTypes.IOS || AppManager.PlatformType == AppManager.PlatformTypes.Android)
        {
            if (string.IsNullOrEmpty(MasterStorage.Instance.userData.physicianEmail))
            {
                returnString += AppManager.GetString(Strings.S.ReportEmail);
            }
        }

        if (string.IsNullOrEmpty(returnString))
        {
            return true;
        }
        else
        {
            if (MenuManager.currentScreen == "HistoryScreen")
            {
                userDataPopupText.text = AppManager.GetString(Strings.S.MissingUserInformation) + returnString;
                userDataPopupOK.text = AppManager.GetString(Strings.S.OK);

                userDataPopup.SetTrigger("In");
            }
            else if(MenuManager.currentScreen == "AdvancedDataScreen")
            {
                userDataPopupAdvancedText.text = AppManager.GetString(Strings.S.MissingUserInformation) + returnString;
                userDataPopupAdvancedOK.text = AppManager.GetString(Strings.S.OK);

                userDataPopupAdvanced.SetTrigger("In");
            }
            return false;
        }
    }

    /// <summary>
    /// For "IndividualGameReport" this passes when the chosen game has at least one stored record
    /// of its storage type. Every other context passes when at least one session exists and the
    /// first one fetched is not null. On failure the HistoryScreen popup is shown there, and the
    /// advanced popup is shown on every other screen. This differs from CheckUserDetails, which
    /// shows nothing outside its two named screens.
    /// </summary>
    internal bool CheckSessionDataIsAvailable()
    {
        // A failed game check here goes straight to the popup; the session-count test in the else
        // branch is not tried for this context.
        if (context == "IndividualGameReport")
        {
            if(specificGame == AppManager.Games.CRT && MasterStorage.Instance.GetGameDataCount<CRTStorage>(MasterStorage.RetrievalId.Both) > 0)
            {
                return true;
            }
            if (specificGame == AppManager.Games.NBack && MasterStorage.Instance.GetGameDataCount<NBackStorage>(MasterStorage.RetrievalId.Both) > 0)
            {
                return true;
            }
            if (specificGame == AppManager.Games.DSST && MasterStorage.Instance.GetGameDataCount<DSSTStorage>(MasterStorage.RetrievalId.Both) > 0)
            {
                return true;
            }
            if (specificGame == AppManager.Games.TMT && MasterStorage.Instance.GetGameDataCount<TMTStorage>(MasterStorage.RetrievalId.Both) > 0)
            {
                return true;
            }
            if (specificGame == AppManager.Games.Questionnaire && MasterStorage.Instance.GetGameDataCount<QuestionaireStorage>(MasterStorage.RetrievalId.Both) > 0)
            {
                return true;
            }
        }
        else if (MasterStorage.Instance.GetTotalSessionsCount() > 0 && MasterStorage.Instance.GetSessions(0, 1)[0]!=null)
        {
            return true;
        }

        if(MenuManager.currentScreen == "HistoryScreen")
        {
            sessionDataPopup.SetTrigger("In");
        }
        else
        {
            sessionDataPopupAdvanced.SetTrigger("In");
        }

        return false;

    }

    /// <summary>
    /// Runs the same two checks as CreateAndSendReport. It then writes the whole CSV to the app's
    /// persistent data folder under a name built from the patient code and the local time to the
    /// second, and offers a save dialog that opens in Documents. If the user picks a path, the file
    /// is moved there. If the dialog is cancelled, the file stays in the persistent folder.
    /// </summary>
    public void CreateAndSendCSV(bool full)
    {
        if (!CheckUserDetails())
            return;
        if (!CheckSessionDataIsAvailable())
            return;

        // The timestamp uses dashes and an underscore instead of colons and spaces, so the name is
        // valid as a file name on Windows.
        string name = "THINC_it_" + MasterStorage.Instance.userData.patientCode + "_" + System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");
        string path = UnityEngine.Application.persistentDataPath + "/" + name + ".csv";
        string storedPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory) + "/" + name + ".csv";

        // CreateCSV builds the full text in memory before anything is written; File.WriteAllText
        // replaces any file with the same name.
        File.WriteAllText(path, CreateCSV(full));

        System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
        sfd.Title = "Save csv file";
        // The name is given without an extension; DefaultExt supplies .csv when the name the user
        // confirms has none.
        sfd.FileName = name;
        sfd.DefaultExt = "csv";
        sfd.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
        if (sfd.ShowDialog() == DialogResult.OK)
        {
            // File.Move throws if the destination exists, so a file the user chose to overwrite is
            // deleted before the move.
            if (File.Exists(sfd.FileName))
            {
                File.Delete(sfd.FileName);
            }
            File.Move(path, sfd.FileName);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
    }

    /// <summary>
    /// Builds the CSV text in one of several layouts chosen by full and the static context. With
    /// full false, "SingleSession", "SevenSession" and "CurrentSession" write session blocks, each
    /// holding all five game sections. "AndMe" writes one game from the active session. Otherwise,
    /// user data is followed by every stored record of each game: all games when full is true, or
    /// only specificGame for "IndividualGameReport". Every value is followed by a comma, so each
    /// row ends with an empty trailing field.
    /// </summary>
    public static string CreateCSV(bool full)
    {
        StringBuilder csv = new StringBuilder();

        // These start at opposite extremes so that any real record's times replace them on the
        // first comparison, leaving the earliest start and the latest completion seen.
        DateTime firstDateTime = DateTime.MaxValue;
        DateTime lastDateTime = DateTime.MinValue;

        // When full is true, every session branch below is skipped and the history branch is
        // always reached, whatever the context.
        if (!full && context == "SingleSession")
        {
            CSVAddUserData(csv, MasterStorage.Instance.userData);

            // The start index counts back from the end of the stored list. With 20 sessions and
            // negativeIndex 0 it is 19, the last one; with negativeIndex 3 it is 16. Only one
            // session is fetched.
            SessionStorage sessionStorage = MasterStorage.Instance.GetSessions((MasterStorage.Instance.GetTotalSessionsCount() - negativeIndex) - 1, 1)[0];
            
            csv.AppendLine();
            csv.Append("Session").Append(",");
            csv.Append("Time Started").Append(",");
            csv.Append("Time Completed").Append(",");
            csv.AppendLine();
            // The row label is the literal "Single" rather than an index, as in the CurrentSession
            // block.
            csv.Append("Single").Append(",");
            csv.Append(sessionStorage.TimeStarted).Append(",");
            csv.Append(sessionStorage.TimeCompleted).Append(",");
            csv.AppendLine();

            csv.AppendLine();
            CSVAddCRT(csv, sessionStorage.CRT);
            csv.AppendLine();
            csv.AppendLine();
            CSVAddTBT(csv, sessionStorage.NBack);
            csv.AppendLine();
            csv.AppendLine();
            CSVAddDSS(csv, sessionStorage.DSST);
            csv.AppendLine();
            csv.AppendLine();
            CSVAddTMT(csv, sessionStorage.TMT);
            csv.AppendLine();
            csv.AppendLine();
            CSVAddQuestionnaire(csv, sessionStorage.Questionaire);

            firstDateTime = sessionStorage.TimeStarted;
            lastDateTime = sessionStorage.TimeCompleted;
        }
        else if (!full && context == "SevenSession")
        {
            CSVAddUserData(csv, MasterStorage.Instance.userData);

            // The window is seven sessions, shrunk to the total when fewer are stored, so the
            // start index stays at or above 0 when negativeIndex is 0. With 5 sessions the start
            // is 0 and the count is 5. With 20 sessions and negativeIndex 7 the start is (20-7)-7
            // = 6, giving sessions 6 to 12.
            int totalRange = 7;
            if (MasterStorage.Instance.GetTotalSessionsCount() < 7)
            {
                totalRange = MasterStorage.Instance.GetTotalSessionsCount();
            }
            List<SessionStorage> sessionStorages = MasterStorage.Instance.GetSessions((MasterStorage.Instance.GetTotalSessionsCount() - negativeIndex) - totalRange, totalRange);
            for (int i = 0; i < sessionStorages.Count; i++)
            {
                csv.AppendLine();
                csv.Append("Session").Append(",");
                csv.Append("Time Started").Append(",");
                csv.Append("Time Completed").Append(",");
                csv.AppendLine();
                // Sessions are labelled by their position in this window, from 0 up to 6, not by
                // their index in storage.
                csv.Append(i).Append(",");
                csv.Append(sessionStorages[i].TimeStarted).Append(",");
                csv.Append(sessionStorages[i].TimeCompleted).Append(",");
                csv.AppendLine();

                csv.AppendLine();
                CSVAddCRT(csv, sessionStorages[i].CRT);
                csv.AppendLine();
                csv.AppendLine();
                CSVAddTBT(csv, sessionStorages[i].NBack);
                csv.AppendLine();
                csv.AppendLine();
                CSVAddDSS(csv, sessionStorages[i].DSST);
                csv.AppendLine();
                csv.AppendLine();
                CSVAddTMT(csv, sessionStorages[i].TMT);
                csv.AppendLine();
                csv.AppendLine();
                CSVAddQuestionnaire(csv, sessionStorages[i].Questionaire);

            }

            // The window's span is taken from the first entry's start and the last entry's
            // completion.
            firstDateTime = sessionStorages[0].TimeStarted;
            lastDateTime = sessionStorages[sessionStorages.Count - 1].TimeCompleted;
        }
        else if(!full && context == "CurrentSession")
        {
            // Uses the session MasterStorage holds as active rather than a stored one. This layout
            // writes no user-data block.
            SessionStorage sessionStorage = MasterStorage.Instance.ActiveSession;

            csv.AppendLine();
            csv.Append("Session").Append(",");
            csv.Append("Time Started").Append(",");
            csv.Append("Time Completed").Append(",");
            csv.AppendLine();
            csv.Append("Single").Append(",");
            csv.Append(sessionStorage.TimeStarted).Append(",");
            csv.Append(sessionStorage.TimeCompleted).Append(",");
            csv.AppendLine();

            csv.AppendLine();
            CSVAddCRT(csv, sessionStorage.CRT);
            csv.AppendLine();
            csv.AppendLine();
            CSVAddTBT(csv, sessionStorage.NBack);
            csv.AppendLine();
            csv.AppendLine();
            CSVAddDSS(csv, sessionStorage.DSST);
            csv.AppendLine();
            csv.AppendLine();
            CSVAddTMT(csv, sessionStorage.TMT);
            csv.AppendLine();
            csv.AppendLine();
            CSVAddQuestionnaire(csv, sessionStorage.Questionaire);

            firstDateTime = sessionStorage.TimeStarted;
            lastDateTime = sessionStorage.TimeCompleted;
        }
        else
        {

            // "AndMe" writes a single game section from the active session, with no user data or
            // session header, and returns early so the history code below never runs for it. If
            // specificGame matches none of the five cases, the result is an empty string.
            if (!full && context == "AndMe")
            {
                switch (specificGame)
                {
                    case AppManager.Games.CRT:
                        CSVAddCRT(csv, MasterStorage.Instance.ActiveSession.CRT);
                        break;
                    case AppManager.Games.NBack:
                        CSVAddTBT(csv, MasterStorage.Instance.ActiveSession.NBack);
                        break;
                    case AppManager.Games.DSST:
                        CSVAddDSS(csv, MasterStorage.Instance.ActiveSession.DSST);
                        break;
                    case AppManager.Games.TMT:
                        CSVAddTMT(csv, MasterStorage.Instance.ActiveSession.TMT);
                        break;
                    case AppManager.Games.Questionnaire:
                        CSVAddQuestionnaire(csv, MasterStorage.Instance.ActiveSession.Questionaire);
                        break;
                }

                return csv.ToString();
            }

            // From here on, user data comes first, then one group per game in the fixed order CRT,
            // NBack, DSST, TMT, Questionnaire.
            CSVAddUserData(csv, MasterStorage.Instance.userData);

            // Each game group follows the same pattern. A game with no records is skipped.
            // Otherwise all of its records are fetched from index 0 with RetrievalId.Both, with a
            // line break before the group and another before each record's section.
            if (full || (context == "IndividualGameReport" && specificGame == AppManager.Games.CRT))
            {
                if (MasterStorage.Instance.GetGameDataCount<CRTStorage>(MasterStorage.RetrievalId.Both) > 0)
                {
                    csv.AppendLine();
                    List<CRTStorage> CRTstorages = MasterStorage.Instance.GetGameData<CRTStorage>(0, MasterStorage.Instance.GetGameDataCount<CRTStorage>(MasterStorage.RetrievalId.Both),MasterStorage.RetrievalId.Both);
                    for (int j = 0; j < CRTstorages.Count; j++)
                    {
                        csv.AppendLine();
                        CSVAddCRT(csv, CRTstorages[j]);

                        // Widens the overall time span: the earliest start and the latest
                        // completion are kept across the records of every game written.
                        if (CRTstorages[j].TimeStarted < firstDateTime)
                        {
                            firstDateTime = CRTstorages[j].TimeStarted;
                        }

                        if (CRTstorages[j].TimeCompleted > lastDateTime)
                        {
                            lastDateTime = CRTstorages[j].TimeCompleted;
                        }
                    }
                }
            }

            if (full || (context == "IndividualGameReport" && specificGame == AppManager.Games.NBack))
            {
                if (MasterStorage.Instance.GetGameDataCount<NBackStorage>(MasterStorage.RetrievalId.Both) > 0)
                {
                    csv.AppendLine();
                    List<NBackStorage> NBackstorages = MasterStorage.Instance.GetGameData<NBackStorage>(0, MasterStorage.Instance.GetGameDataCount<NBackStorage>(MasterStorage.RetrievalId.Both), MasterStorage.RetrievalId.Both);
                    for (int j = 0; j < NBackstorages.Count; j++)
                    {
                        csv.AppendLine();
                        CSVAddTBT(csv, NBackstorages[j]);
                        
                        if (NBackstorages[j].TimeStarted < firstDateTime)
                        {
                            firstDateTime = NBackstorages[j].TimeStarted;
                        }

                        if (NBackstorages[j].TimeCompleted > lastDateTime)
                        {
                            lastDateTime = NBackstorages[j].TimeCompleted;
                        }
                    }
                }
            }

            if (full || (context == "IndividualGameReport" && specificGame == AppManager.Games.DSST))
            {
                if (MasterStorage.Instance.GetGameDataCount<DSSTStorage>(MasterStorage.RetrievalId.Both) > 0)
                {
                    csv.AppendLine();
                    List<DSSTStorage> DSSTstorages = MasterStorage.Instance.GetGameData<DSSTStorage>(0, MasterStorage.Instance.GetGameDataCount<DSSTStorage>(MasterStorage.RetrievalId.Both), MasterStorage.RetrievalId.Both);
                    for (int j = 0; j < DSSTstorages.Count; j++)
                    {
                        csv.AppendLine();
                        CSVAddDSS(csv, DSSTstorages[j]);

                        if (DSSTstorages[j].TimeStarted < firstDateTime)
                        {
                            firstDateTime = DSSTstorages[j].TimeStarted;
                        }

                        if (DSSTstorages[j].TimeCompleted > lastDateTime)
                        {
                            lastDateTime = DSSTstorages[j].TimeCompleted;
                        }
                    }
                }
            }

            if (full || (context == "IndividualGameReport" && specificGame == AppManager.Games.TMT))
            {
                if (MasterStorage.Instance.GetGameDataCount<TMTStorage>(MasterStorage.RetrievalId.Both) > 0)
                {
                    csv.AppendLine();
                    List<TMTStorage> TMTstorages = MasterStorage.Instance.GetGameData<TMTStorage>(0, MasterStorage.Instance.GetGameDataCount<TMTStorage>(MasterStorage.RetrievalId.Both), MasterStorage.RetrievalId.Both);
                    for (int j = 0; j < TMTstorages.Count; j++)
                    {
                        csv.AppendLine();
                        CSVAddTMT(csv, TMTstorages[j]);

                        if (TMTstorages[j].TimeStarted < firstDateTime)
                        {
                            firstDateTime = TMTstorages[j].TimeStarted;
                        }

                        if (TMTstorages[j].TimeCompleted > lastDateTime)
                        {
                            lastDateTime = TMTstorages[j].TimeCompleted;
                        }
                    }
                }
            }

            if (full || (context == "IndividualGameReport" && specificGame == AppManager.Games.Questionnaire))
            {
                if (MasterStorage.Instance.GetGameDataCount<QuestionaireStorage>(MasterStorage.RetrievalId.Both) > 0)
                {
                    csv.AppendLine();
                    List<QuestionaireStorage> storages = MasterStorage.Instance.GetGameData<QuestionaireStorage>(0, MasterStorage.Instance.GetGameDataCount<QuestionaireStorage>(MasterStorage.RetrievalId.Both), MasterStorage.RetrievalId.Both);
                    for (int j = 0; j < storages.Count; j++)
                    {
                        csv.AppendLine();
                        CSVAddQuestionnaire(csv, storages[j]);

                        if (storages[j].TimeStarted < firstDateTime)
                        {
                            firstDateTime = storages[j].TimeStarted;
                        }

                        if (storages[j].TimeCompleted > lastDateTime)
                        {
                            lastDateTime = storages[j].TimeCompleted;
                        }
                    }
                }
            }
        }
        return csv.ToString();
    }

    /// <summary>
    /// Writes a header row and one value row for the user profile. Free-text fields pass through
    /// CSVText so that commas in them do not shift columns; age and the two flags are appended with
    /// their default formatting. No line break follows the value row, so the next block supplies
    /// its own.
    /// </summary>
    static void CSVAddUserData(StringBuilder csv, UserStorage userData)
    {
        csv.AppendLine();
        csv.Append("Patient Code").Append(",");
        csv.Append("Age").Append(",");
        csv.Append("Male").Append(",");
        csv.Append("LeftHanded").Append(",");
        csv.Append("Location").Append(",");
        csv.Append("EducationLevel").Append(",");
        csv.Append("Notes").Append(",");
        csv.AppendLine();
        csv.Append(CSVText(userData.patientCode)).Append(",");
        csv.Append(userData.age).Append(",");
        csv.Append(userData.male).Append(",");
        csv.Append(userData.leftHanded).Append(",");
        csv.Append(CSVText(userData.location)).Append(",");
        csv.Append(CSVText(userData.educationLevel)).Append(",");
        csv.Append(CSVText(userData.notes)).Append(",");
    }

    /// <summary>
    /// Text typed by the user, quoted when it holds a comma, quote or line break, so it stays one
    /// field.
    /// </summary>
    static string CSVText(string text)
    {
        if (text == null || text.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0)
            return text;
        // Embedded quotes are doubled before the text is wrapped, so a"b,c becomes "a""b,c". Null
        // and text without special characters are returned unchanged by the check above.
        return "\"" + text.Replace("\"", "\"\"") + "\"";
    }

    /// <summary>
    /// Writes one game section: a title row, a summary header and its value row, then a per-trial
    /// header and one row per trial. Platform Type is the platform the app is running on now, while
    /// the version and language come from the stored record. No line break follows the last trial
    /// row, and an empty Trials list leaves only the trial header.
    /// </summary>
    static void CSVAddCRT(StringBuilder csv, CRTStorage gameData)
    {
        csv.Append("CRT").Append(",");
        csv.AppendLine();
        csv.Append("Score").Append(",");
        csv.Append("TimeStarted").Append(",");
        csv.Append("TimeCompleted").Append(",");
        csv.Append("Platform Type").Append(",");
        csv.Append("App Version").Append(",");
        csv.Append("Language").Append(",");
        csv.AppendLine();
        csv.Append(gameData.CalculatedScore).Append(",");
        csv.Append(gameData.TimeStarted).Append(",");
        csv.Append(gameData.TimeCompleted).Append(",");
        csv.Append(AppManager.PlatformType.ToString()).Append(",");
        csv.Append(gameData.bundleVersion).Append(",");
        csv.Append(EmailReport.Str(gameData.language)).Append(",");
        csv.AppendLine();
        csv.Append("TrialNumber").Append(",");
        csv.Append("ErrorType").Append(",");
        csv.Append("ImperativeSignal").Append(",");
        csv.Append("ImperativeSignalPosition").Append(",");
        csv.Append("Response").Append(",");
        csv.Append("InterStimulusIntervalFromPreviousToThisInMilisecs").Append(",");
        csv.Append("LatencyInMilisecs").Append(",");
        csv.Append("Input Type").Append(",");
        for (int j = 0; j < gameData.Trials.Count; j++)
        {
            csv.AppendLine();
            csv.Append(gameData.Trials[j].TrialNumber).Append(",");
            csv.Append(gameData.Trials[j].ErrorType.ToString()).Append(",");
            csv.Append(gameData.Trials[j].ImperativeSignal.ToString()).Append(",");
            csv.Append(gameData.Trials[j].ImperativeSignalPosition.ToString()).Append(",");
            csv.Append(gameData.Trials[j].Response.ToString()).Append(",");
            csv.Append(gameData.Trials[j].InterStimulusIntervalFromPreviousToThisInMilisecs).Append(",");
            csv.Append(gameData.Trials[j].LatencyInMilisecs).Append(",");
            csv.Append(gameData.Trials[j].inputType).Append(",");
        }
    }

    /// <summary>
    /// Same section layout as CSVAddCRT for NBack records, titled "NBack", with four columns per
    /// trial.
    /// </summary>
    static void CSVAddTBT(StringBuilder csv, NBackStorage gameData)
    {
        csv.Append("NBack").Append(",");
        csv.AppendLine();
        csv.Append("Score").Append(",");
        csv.Append("TimeStarted").Append(",");
        csv.Append("TimeCompleted").Append(",");
        csv.Append("Platform Type").Append(",");
        csv.Append("App Version").Append(",");
        csv.Append("Language").Append(",");
        csv.AppendLine();
        csv.Append(gameData.CalculatedScore).Append(",");
        csv.Append(gameData.TimeStarted).Append(",");
        csv.Append(gameData.TimeCompleted).Append(",");
        csv.Append(AppManager.PlatformType.ToString()).Append(",");
        csv.Append(gameData.bundleVersion).Append(",");
        csv.Append(EmailReport.Str(gameData.language)).Append(",");
        csv.AppendLine();
        csv.Append("LatencyInMilisecs").Append(",");
        csv.Append("Stimulus").Append(",");
        csv.Append("Response").Append(",");
        csv.Append("Input Type").Append(",");
        for (int j = 0; j < gameData.Trials.Count; j++)
        {
            csv.AppendLine();
            csv.Append(gameData.Trials[j].LatencyInMilisecs).Append(",");
            csv.Append(gameData.Trials[j].Stimulus).Append(",");
            csv.Append(gameData.Trials[j].Response).Append(",");
            csv.Append(gameData.Trials[j].inputType).Append(",");
        }
    }

    /// <summary>
    /// Same section layout for DSST records; each trial row gives completion time, error count,
    /// game version and input type.
    /// </summary>
    static void CSVAddDSS(StringBuilder csv, DSSTStorage gameData)
    {
        csv.Append("DSST").Append(",");
        csv.AppendLine();
        csv.Append("Score").Append(",");
        csv.Append("TimeStarted").Append(",");
        csv.Append("TimeCompleted").Append(",");
        csv.Append("Platform Type").Append(",");
        csv.Append("App Version").Append(",");
        csv.Append("Language").Append(",");
        csv.AppendLine();
        csv.Append(gameData.CalculatedScore).Append(",");
        csv.Append(gameData.TimeStarted).Append(",");
        csv.Append(gameData.TimeCompleted).Append(",");
        csv.Append(AppManager.PlatformType.ToString()).Append(",");
        csv.Append(gameData.bundleVersion).Append(",");
        csv.Append(EmailReport.Str(gameData.language)).Append(",");
        csv.AppendLine();
        csv.Append("CompletionTimeInMilisecs").Append(",");
        csv.Append("Errors").Append(",");
        csv.Append("GameVersion").Append(",");
        csv.Append("Input Type").Append(",");
        for (int j = 0; j < gameData.Trials.Count; j++)
        {
            csv.AppendLine();
            csv.Append(gameData.Trials[j].CompletionTimeInMilisecs).Append(",");
            csv.Append(gameData.Trials[j].Errors).Append(",");
            csv.Append(gameData.Trials[j].GameVersion).Append(",");
            csv.Append(gameData.Trials[j].inputType).Append(",");
        }
    }

    /// <summary>
    /// Same section layout for TMT records, with five columns per trial.
    /// </summary>
    static void CSVAddTMT(StringBuilder csv, TMTStorage gameData)
    {
        csv.Append("TMT").Append(",");
        csv.AppendLine();
        csv.Append("Score").Append(",");
        csv.Append("TimeStarted").Append(",");
        csv.Append("TimeCompleted").Append(",");
        csv.Append("Platform Type").Append(",");
        csv.Append("App Version").Append(",");
        csv.Append("Language").Append(",");
        csv.AppendLine();
        csv.Append(gameData.CalculatedScore).Append(",");
        csv.Append(gameData.TimeStarted).Append(",");
        csv.Append(gameData.TimeCompleted).Append(",");
        csv.Append(AppManager.PlatformType.ToString()).Append(",");
        csv.Append(gameData.bundleVersion).Append(",");
        csv.Append(EmailReport.Str(gameData.language)).Append(",");
        csv.AppendLine();
        csv.Append("GameVersion").Append(",");
        csv.Append("LostContacts").Append(",");
        csv.Append("TransitionTimeInMilisecs").Append(",");
        csv.Append("WrongNodes").Append(",");
        csv.Append("Input Type").Append(",");
        for (int j = 0; j < gameData.Trials.Count; j++)
        {
            csv.AppendLine();
            csv.Append(gameData.Trials[j].GameVersion).Append(",");
            csv.Append(gameData.Trials[j].LostContacts).Append(",");
            csv.Append(gameData.Trials[j].TransitionTimeInMilisecs).Append(",");
            csv.Append(gameData.Trials[j].WrongNodes).Append(",");
            csv.Append(gameData.Trials[j].inputType).Append(",");

        }
    }

    /// <summary>
    /// Same section layout, except there is no Platform Type column and the summary uses the
    /// record's Score rather than CalculatedScore. Each trial row pairs the trial number with its
    /// answer Id.
    /// </summary>
    static void CSVAddQuestionnaire(StringBuilder csv, QuestionaireStorage gameData)
    {
        csv.Append("Questionnaire").Append(",");
        csv.AppendLine();
        csv.Append("Score").Append(",");
        csv.Append("TimeStarted").Append(",");
        csv.Append("TimeCompleted").Append(",");
        csv.Append("App Version").Append(",");
        csv.Append("Language").Append(",");
        csv.AppendLine();
        csv.Append(gameData.Score).Append(",");
        csv.Append(gameData.TimeStarted).Append(",");
        csv.Append(gameData.TimeCompleted).Append(",");
        csv.Append(gameData.bundleVersion).Append(",");
        csv.Append(EmailReport.Str(gameData.language)).Append(",");
        csv.AppendLine();
        csv.Append("TrialNumber").Append(",");
        csv.Append("AnswerId").Append(",");
        for (int j = 0; j < gameData.Trials.Count; j++)
        {
            csv.AppendLine();
            csv.Append(gameData.Trials[j].TrialNumber).Append(",");
            csv.Append(gameData.Trials[j].Id).Append(",");
        }
    }

    string fileMIMEType = "application/pdf";

    public void UpdateStrings()
    {
        // The chained assignment fetches the localized text once and gives the same string to all
        // three labels.
        notEnoughDataText.text = notEnoughDataText2.text = notEnoughDataText3.text = AppManager.GetString(Strings.S.NotEnoughData);
    }

    static string WebUserAgent
    {
        get
        {
            return string.Empty;
        }
    }
}
