/*
 * Looks up localized text. Awake builds a dictionary from the parallel keys and values lists and
 * resets the language to English. GetString looks up "<language>_<enum name>". If that is missing
 * it falls back to the English entry, and then to "???". It turns literal backslash-n pairs into
 * newlines and passes Arabic text through ArabicFixer.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class Strings : MonoBehaviour {

    /// <summary>
    /// Static, so every instance and other scripts share it. It is empty until some Strings
    /// instance runs Awake. CRTTutorialScript compares it to "Arabic".
    /// </summary>
    public static string currentLanguage = "";
    private const string DefaultLanguage = "English";

    public string GetString(S stringToGet) {
        string s = string.Empty;
        // Example: with currentLanguage "English", S.Next looks up the key "English_Next".
        if (dictionary.ContainsKey(currentLanguage.ToString() + "_" + stringToGet.ToString())) {
            s = dictionary[currentLanguage.ToString() + "_" + stringToGet.ToString()];
        } else if (dictionary.ContainsKey(DefaultLanguage + "_" + stringToGet.ToString())) {
            s = dictionary[DefaultLanguage + "_" + stringToGet.ToString()];
            Debug.Log(stringToGet.ToString() + " not translated to " + currentLanguage.ToString());
        } else {
            s = "???";
            Debug.Log(stringToGet.ToString() + " no fallback found");
        }

        // Stored values hold a backslash followed by n as two characters; this turns them into
        // real line breaks.
        s = s.Replace("\\n", "\n");
        if (currentLanguage == "Arabic") {
            s = ArabicSupport.ArabicFixer.Fix(s);
        }

        return s;
    }

    public Dictionary<string, string> dictionary = new Dictionary<string, string>();
    public List<string> keys = new List<string>();
    public List<string> values = new List<string>();

    /// <summary>
    /// Each keys[i] pairs with values[i]. Dictionary.Add throws on a duplicate key, and a values
    /// list shorter than keys throws when indexing.
    /// </summary>
    void Awake() {
        // Any instance's Awake sets the shared language back to English.
        currentLanguage = DefaultLanguage;
        dictionary.Clear();
        for (int i = 0; i < keys.Count; i++) {
            dictionary.Add(keys[i], values[i]);
        }
    }

    /// <summary>
    /// Each entry's name forms the key suffix, so renaming an entry changes which dictionary entry
    /// it finds.
    /// </summary>
    public enum S {
        //WORDS
        User,
        Spotter,
        SymbolCheck,
        SymbolCheck_MultiLine,
        Trails,
        CodeBreaker,
        CodeBreaker_MultiLine,
        Questionnaire,
        BeginTest,
        MainMenu_Navigation,
        UserDetails_Tab,
        Preferences,
        Data_Tab,
        Age,
        Female,
        Male,
        Save,
        SaveAndPlay,
        Audio_Tab,
        DataBlurb,
        ReportEmail,
        GameData_Navigation,
        Settings_Navigation,
        AboutThisTool,
        AboutThinc,
        TandCs,
        Saved,
        QuestionOne,
        QuestionTwo,
        QuestionThree,
        QuestionFour,
        QuestionFive,
        QuestionZero,
        Never,
        Rarely,
        Sometimes,
        Often,
        AlmostAlways,
        QuestionnaireIntroBlurb,
        QuestionnaireOutroBlurb,
        LeftHanded,
        RightHanded,
        DateTime,
        SaveReportDialogue,
        ExportReport,
        ExportCSVReport,
        ExportCSVFullReport,
        CRTSplashTrialsInfo,
        SingleTestIndex_Tab,
        SevenTestIndex_Tab,
        TestData,
        Education,
        Location,
        Notes,
        DataPermission,
        Report,
        Back_Navigation,
        Accept,
        TermsFull,
        TermsIOSAppstore,
        OK,
        MissingUserInformation,
        GeneratingReport,
        PatientCode,
        GameSplashBottomBlurb,
        Tutorial,
        ReadyToPlay,
        TMTSplashTrialsInfo,
        DSSSplashTrialsInfo,
        TBTSplashTrialsInfo,
        Next,
        Start,

        CRT1,
        CRT2Touch,
        CRT2KBM,
        CRT3ATouch,
        CRT3AKBM,
        CRT3BTouch,
        CRT3BKBM,
        TBT1,
        TBT2,
        TBT3,
        TBT4A,
        TBT4B,
        TBT5A,
        TBT5B,
        DSS1,
        DSS2Touch,
        DSS2KBM,
        DSS3A,
        DSS3BKBM,
        TMT1Touch,
        TMT1KBM,
        TMT2Touch,
        TMT2KBM,
        TMT3,
        TMT4,
        TMT5Touch,
        TMT5KBM,

        PersonalBest,
        WellDone,
        Replay,
        Index,
        BestReactionTimeMilliseconds,
        CorrectResponses,
        LongestStreak,
        FastestReactionTimeMilliseconds,
        CorrectAnswers,
        CompletedNodes,
        CompletionTimeSeconds,
        Errors,
        NotEnoughData,
        Previous,
        ClearAllDataPopup,
        ClearAllDataButton,
        DeleteUserPopup,
        DeleteUserButton,
        NotEnoughDataReport,
        EmailSubject,
        EmailBody,

        RADARTerms,
        RADARLastResultsSubmittedAt,
        RADAROn,
        RADARTestCompletedAt,
        RADARRetrySubmission,
        RADARCompleted,
        RADAROutOf,
        RADARCorrect,
        RADARComplete,
        RADARSeconds,
        RADARContact,
        RADARStartScan,
        RADARWelcome,
        RADARCameraAccessFailed,
        RADARRegistering,
        RADARInvalidQRCode,
        RADARCheckConnection,
        RADARSubmittingData,
        RADARResultsNotSubmittedConnection,
        RADARResultsNotSubmittedQR,
        RADARDataSubmitted,
        RADARShowTextLogin,
        RADARServer,
        RADARToken,
        RADARStartLogin,
        RADARInvalidToken,
        RADARCode410,
        RADARTextLoginBlurb,
        RADARReRegistered,
        RADARCannotConnectToServer
    }



}
