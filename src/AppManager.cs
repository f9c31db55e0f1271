using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Lives in AppEntry with the Strings component and survives every scene load. Start hands over to
/// the build variant's menu scene; games and tests report back through the static members.
/// </summary>
public class AppManager : Singleton<AppManager>
{
    public enum Games { None, CRT, NBack, DSST, TMT, Questionnaire }

    // Touchscreen is the research platform's name for Touch.
    public enum InputTypes { None, Keyboard, Mouse, Touch, Touchscreen = Touch }

    public enum PlatformTypes { Unknown, Windows, OSX, IOS, Android, WebGL }

    /// <summary>
    /// The variant's first scene: MenuScene (clinic), RadarMenu (research platform) or AndMeIntro
    /// (partner).
    /// </summary>
    public string menuScene = "MenuScene";

    public const string ResultsScene = "Results";
    public const string InterGameSceneName = "InterGameScene";

    public bool freePlay;
    public Games lastFreeplayGame;

    /// <summary>
    /// True while a session runs through the inter-game screens (research platform and partner)
    /// rather than through the results screen (clinic).
    /// </summary>
    public bool interGameFlow;

    /// <summary>
    /// Frames left before the transition sound plays; several screen changes in one frame give one
    /// sound.
    /// </summary>
    public static int playTransitionSound;
    public AudioClip transitionSound;

    private Strings strings;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        strings = GetComponent<Strings>();
    }

    void Start()
    {
        // Only the clinic menu has a user screen; the other variants keep their data as user 0.
        if (menuScene != "MenuScene" && !PlayerPrefs.HasKey("SelectedUser"))
        {
            PlayerPrefs.SetInt("SelectedUser", 0);
            MasterStorage.NewInstance();
        }
        SceneManager.LoadScene(menuScene);
    }

    void Update()
    {
        if (playTransitionSound > 0 && --playTransitionSound == 0)
        {
            PersistentAudio.Play(transitionSound);
        }
    }

    public static string GetString(Strings.S stringToGet)
    {
        return Instance.strings.GetString(stringToGet);
    }

    public static PlatformTypes PlatformType
    {
        get
        {
            switch (Application.platform)
            {
                case RuntimePlatform.WindowsPlayer:
                case RuntimePlatform.WindowsEditor:
                    return PlatformTypes.Windows;
                case RuntimePlatform.OSXPlayer:
                case RuntimePlatform.OSXEditor:
                    return PlatformTypes.OSX;
                case RuntimePlatform.IPhonePlayer:
                    return PlatformTypes.IOS;
                case RuntimePlatform.Android:
                    return PlatformTypes.Android;
                case RuntimePlatform.WebGLPlayer:
                    return PlatformTypes.WebGL;
                default:
                    return PlatformTypes.Unknown;
            }
        }
    }

    public static bool UsePhoneVisuals
    {
        get { return GameLayoutSelect.UsePhoneLayout; }
    }

    public void FreeplayGameSelected(string game)
    {
        lastFreeplayGame = (Games)System.Enum.Parse(typeof(Games), game);
        freePlay = true;
        SceneManager.LoadScene("InstructionsScene");
    }

    /// <summary>
    /// Starts a session with the questionnaire; the session's stage is the test being taken. The
    /// clinic menu goes to it directly, the other variants through the inter-game screens.
    /// </summary>
    public void StartTest()
    {
        freePlay = false;
        interGameFlow = SceneManager.GetActiveScene().name != "MenuScene";
        MasterStorage.Instance.CreateNewSession();
        MasterStorage.Instance.ActiveSession.stage = Games.Questionnaire;
        SceneManager.LoadScene(interGameFlow ? InterGameSceneName : "Questionnaire");
    }

    public static void GamePerformanceData(PerformanceData data)
    {
        Debug.Log("Frame time average " + data.avgFrameUpdate + " max " + data.maxFrameUpdate + ", critical spikes " + data.GetCriticalSpikes());
    }

    /// <summary>
    /// Files a finished test: outside a session as an ad hoc record, in a session into the active
    /// session, which is kept on disk after each test. Then the results screen (after the clinic's
    /// questionnaire, the first game's instructions), or the next inter-game screen.
    /// </summary>
    public static void GameOver(AbstractStorage result)
    {
        MasterStorage storage = MasterStorage.Instance;
        SessionStorage session = storage.ActiveSession;

        if (Instance.freePlay || session == null)
        {
            storage.SaveAdHocGame(result);
            SceneManager.LoadScene(result is QuestionaireStorage ? Instance.menuScene : ResultsScene);
            return;
        }

        if (result is CRTStorage) session.CRT = (CRTStorage)result;
        else if (result is NBackStorage) session.NBack = (NBackStorage)result;
        else if (result is DSSTStorage) session.DSST = (DSSTStorage)result;
        else if (result is TMTStorage) session.TMT = (TMTStorage)result;
        else if (result is QuestionaireStorage) session.Questionaire = (QuestionaireStorage)result;

        // After the results screen the clinic's Gamification moves the stage on from a game.
        bool questionnaire = result is QuestionaireStorage;
        if (Instance.interGameFlow || questionnaire)
        {
            if (session.stage == Games.Questionnaire) session.stage = Games.CRT;
            else if (session.stage < Games.TMT) session.stage++;
        }
        storage.SaveTemporarySession();

        SceneManager.LoadScene(Instance.interGameFlow ? InterGameSceneName : questionnaire ? "InstructionsScene" : ResultsScene);
    }

    public static bool HasUnsentRadarData
    {
        get { return PlayerPrefs.GetInt("RadarSentSessionsCount") < MasterStorage.Instance.GetTotalSessionsCount(); }
    }

    public const int MaxIndexScore = 4000;
    public const float BallGraphHeight = 300f;

    /// <summary>
    /// An index score from 0 to 4000 runs from red to green; -1 (a CRT with too many errors) is red.
    /// </summary>
    public static Color ColourFromScore(int score)
    {
        return Color.Lerp(new Color(1f, 0.3f, 0.3f), new Color(0.3f, 0.85f, 0.4f), Mathf.Clamp01((float)score / MaxIndexScore));
    }

    /// <summary>
    /// The ball's height above the baseline, in proportion to the index score.
    /// </summary>
    public static float BallGraphYFromScore(int score)
    {
        return Mathf.Clamp01((float)score / MaxIndexScore) * BallGraphHeight;
    }
}
