/*
 * Builds randomly filled results for the five test types and writes them to disk through the
 * MasterStorage singleton, as completed sessions and as ad hoc games. Each CreateRandom method
 * returns an unsaved storage object, and CreateNewSessionTestData and CreateRandomAdhoc hand these
 * to MasterStorage, which picks the folder and the file name. On start the component writes 500
 * sessions, each followed by five ad hoc games, then logs counts. Unity's integer Random.Range
 * excludes its upper bound, so every range below ends one short of its second argument.
 */
using UnityEngine;

public class DataStorageScript : MonoBehaviour
{
    void Awake()
    {
    }
    /// <summary>
    /// Timestamps are now and one hour later. There are 10 to 14 trials, and every trial gets a
    /// Left signal and position with a Right response. Only the latency varies, from 0 to 399 ms,
    /// and the interval stays fixed at 510 ms.
    /// </summary>
    public static CRTStorage CreateRandomCRT()
    {
        var CRT = new CRTStorage();
        CRT.TimeStarted = System.DateTime.Now;
        CRT.TimeCompleted = System.DateTime.Now.AddHours(1);
        
        var nuTrials = Random.Range(10, 15);
        for (int i = 0; i < nuTrials; i++)
        {
            CRT.Trials.Add(new CRTStorage.CRTTrialStorage
            {
                TrialNumber = i,
                ImperativeSignal = CRTStorage.CRTTestArrowDirection.Left,
                ImperativeSignalPosition = CRTStorage.CRTTestArrowDirection.Left,
                Response = CRTStorage.CRTTestArrowDirection.Right,
                LatencyInMilisecs = Random.Range(0, 400),
                InterStimulusIntervalFromPreviousToThisInMilisecs = 510
            });
        }

        return CRT;
    }
    /// <summary>
    /// Completion lands 10 to 19 seconds after the start. Each of the 10 to 14 trials has one lost
    /// contact, 1 to 3 wrong nodes and a transition time of 50 to 249 ms.
    /// </summary>
    public static TMTStorage CreateRandomTMT()
    {
        var TMT = new TMTStorage();

        TMT.TimeStarted = System.DateTime.Now;
        TMT.TimeCompleted = System.DateTime.Now.AddSeconds(Random.Range(10, 20));

        var nuTrials = Random.Range(10, 15);
        for (int i = 0; i < nuTrials; i++)
        {
            TMT.Trials.Add(new TMTStorage.TMTTrialStorage
            {
                GameVersion = 1,
                LostContacts = 1,
                WrongNodes = Random.Range(1, 4),
                TransitionTimeInMilisecs = Random.Range(50, 250),
            });
        }

        return TMT;
    }

    /// <summary>
    /// Every answer is Never, which QuestionaireStorage.Score values at 800, so 12 trials score
    /// 9600.
    /// </summary>
    public static QuestionaireStorage CreateRandomQuestionaire()
    {
        var storage = new QuestionaireStorage();

        storage.TimeStarted = System.DateTime.Now;
        storage.TimeCompleted = System.DateTime.Now.AddHours(1);

        var nuTrials = Random.Range(10, 15);
        for (int i = 0; i < nuTrials; i++)
        {
            storage.Trials.Add(new QuestionaireStorage.QuestionStorage
            {
                TrialNumber = i,
                Id = QuestionaireStorage.AnswerId.Never
            });
        }

        return storage;
    }
    /// <summary>
    /// Errors runs from 0 to 2 while IsError stays false on every trial.
    /// </summary>
    public static DSSTStorage CreateRandomDSST()
    {
        var storage = new DSSTStorage();

        storage.TimeStarted = System.DateTime.Now;
        storage.TimeCompleted = System.DateTime.Now.AddHours(1);

        var nuTrials = Random.Range(10, 15);
        for (int i = 0; i < nuTrials; i++)
        {
            storage.Trials.Add(new DSSTStorage.DSSTTrialStorage
            {
                IsError = false,
                Errors = Random.Range(0, 3),
                GameVersion = 1,
                CompletionTimeInMilisecs = Random.Range(0, 400),
            });
        }

        return storage;
    }
    /// <summary>
    /// Stimulus and Response are both "1", so NBackStorage counts every trial as correct. With at
    /// most 14 correct, CalculatedScore gives (14 - 28) * 167 + 2000 = -338, which clamps to 0.
    /// Latencies under 250 ms never reach the 2000 ms timeout.
    /// </summary>
    public static NBackStorage CreateRandomNBACK()
    {
        var storage = new NBackStorage();

        storage.TimeStarted = System.DateTime.Now;
        storage.TimeCompleted = System.DateTime.Now.AddHours(1);

        var nuTrials = Random.Range(10, 15);
        for (int i = 0; i < nuTrials; i++)
        {
            storage.Trials.Add(new NBackStorage.NBackTrialStorage
            {
                LatencyInMilisecs = Random.Range(0, 250),
                Response = "1",
                Stimulus = "1"
            });
        }

        return storage;
    }

    /// <summary>
    /// CreateNewSession must run first so that ActiveSession exists. All five games must be set
    /// before SaveCompletedSession, because it saves each of them under the new session id.
    /// </summary>
    public static void CreateNewSessionTestData()
    {
        MasterStorage.Instance.CreateNewSession();
        MasterStorage.Instance.ActiveSession.CRT = CreateRandomCRT();
        MasterStorage.Instance.ActiveSession.TMT = CreateRandomTMT();
        MasterStorage.Instance.ActiveSession.DSST = CreateRandomDSST();
        MasterStorage.Instance.ActiveSession.NBack = CreateRandomNBACK();
        MasterStorage.Instance.ActiveSession.Questionaire = CreateRandomQuestionaire();
        MasterStorage.Instance.SaveCompletedSession();
    }

    /// <summary>
    /// Range(0, 5) yields 0 to 4, so each case is reachable and one game type is saved as ad hoc.
    /// </summary>
    static void CreateRandomAdhoc()
    {
        int id = Random.Range(0, 5);

        switch (id)
        {
            
            case 0:
                MasterStorage.Instance.SaveAdHocGame(CreateRandomCRT());
                break;
            case 1:
                MasterStorage.Instance.SaveAdHocGame(CreateRandomTMT());
                break;
            case 2:
                MasterStorage.Instance.SaveAdHocGame(CreateRandomDSST());
                break;
            case 3:
                MasterStorage.Instance.SaveAdHocGame(CreateRandomNBACK());
                break;
            case 4:
                MasterStorage.Instance.SaveAdHocGame(CreateRandomQuestionaire());
                break;
            
            
        }
    }

    /// <summary>
    /// Each pass adds one session file, one session game file in each game folder, and five ad hoc
    /// files spread over the game folders.
    /// </summary>
    public static void CreateDummyData( int sessions )
    {
        for (int i = 0; i < sessions; i++)
        {
            CreateNewSessionTestData();

            CreateRandomAdhoc();
            CreateRandomAdhoc();
            CreateRandomAdhoc();
            CreateRandomAdhoc();
            CreateRandomAdhoc();
        }     
    }

    // Start is called before the first frame update
    void Start()
    {
        // Runs on every start, so each run adds 500 sessions and 2500 ad hoc games to what the
        // user folder already holds.
        CreateDummyData(500);

        var count = MasterStorage.Instance.GetTotalSessionsCount();

        if (count > 0)
        {
            // Loads every session and all five of its game files, then takes only the oldest.
            var test = MasterStorage.Instance.GetSessions(0, count)[0];
            Debug.Log("totalSessions: " + count);
         
        }

        // Counts only the CRT files whose path contains "_adhoc".
        var total = MasterStorage.Instance.GetGameDataCount<CRTStorage>(MasterStorage.RetrievalId.Adhoc);
        Debug.Log("CRTGAMESCOUNT_both: " + total);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
