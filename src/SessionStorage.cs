/// <summary>
/// Groups one session's timestamps and flags with the storage of each of its five games.
/// SessionFileId, set by MasterStorage when the session is completed, names both the session file
/// and each game's _session_ file. The game properties only pass values to and from their backing
/// fields, so each stays null until a game is assigned to it.
/// </summary>
public class SessionStorage : AbstractStorage
{
    public System.DateTime TimeStarted;
    public System.DateTime TimeCompleted;

    public string SessionFileId;

    public AppManager.Games stage;
        
    public bool tmtSkipped;

    private CRTStorage crt;
    public CRTStorage CRT
    {
        get
        {
            return crt;
        }
        set
        {
            crt = value;
        }
    }

    private QuestionaireStorage questionaire;
    public QuestionaireStorage Questionaire
    {
        get
        {
            return questionaire;
        }
        set
        {
            questionaire = value;
        }
    }

    private DSSTStorage dsst;
    public DSSTStorage DSST
    {
        get
        {
            return dsst;
        }
        set
        {
            dsst = value;
        }
    }

    private NBackStorage nback;
    public NBackStorage NBack
    {
        get
        {
            return nback;
        }
        set
        {
            nback = value;
        }
    }

    private TMTStorage tmt;
    public TMTStorage TMT
    {
        get
        {
            return tmt;
        }
        set
        {
            tmt = value;
        }
    }
}
