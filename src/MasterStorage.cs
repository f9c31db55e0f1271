/*
 * Keeps each user's test data as .thinc files under a folder named by the SelectedUser id from
 * PlayerPrefs. That folder holds a Sessions folder, one folder per game type, and a Temp folder. A
 * lazily created singleton resolves these paths in its constructor, and every later call depends
 * on them. A session is started by CreateNewSession, can be checkpointed by SaveTemporarySession
 * and brought back by RestoreTemporarySession, and is finished by SaveCompletedSession, which
 * numbers it and writes it with its games. Readers find game files by folder and by "_session_" or
 * "_adhoc" in the name, oldest first by creation time.
 */
using System.IO;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MasterStorage
{
    private static MasterStorage _instance;
    /// <summary>
    /// Created on first access; later reads return the same object until NewInstance replaces it.
    /// </summary>
    public static MasterStorage Instance
    {
        get
        {
            if (_instance == null)
            {
                NewInstance();

            }
            return _instance;
        }
    }
    /// <summary>
    /// The new object re-reads SelectedUser and rebuilds every path for that user.
    /// </summary>
    public static void NewInstance()
    {
        _instance = new MasterStorage();
    }

    string baseFolder;
    string baseSessions;
    string baseCRT;
    string baseTMT;
    string baseDSST;
    string baseNBack;
    string baseQuestionaire;
    string baseTemporarySession;
    string baseUserdata;
    string baseTemp;

    /// <summary>
    /// Null before CreateNewSession and again after SaveCompletedSession.
    /// </summary>
    SessionStorage activeSession;
    public SessionStorage ActiveSession { get { return activeSession; } }

    public UserStorage userData = new UserStorage();

    /// <summary>
    /// Without a SelectedUser key, Setup is skipped, so every path field stays null and userData is
    /// not loaded.
    /// </summary>
    public MasterStorage()
    {
        if (PlayerPrefs.HasKey("SelectedUser"))
        {
            Setup(PlayerPrefs.GetInt("SelectedUser"));
        }
        else
        {
            Debug.LogError("Reached MasterStorage constructor without a selected user");
        }
    }

    /// <summary>
    /// Folders that are missing are created before userData is loaded from userdata.thinc.
    /// </summary>
    private void Setup(int userID)
    {
        baseFolder = Application.persistentDataPath + "/" + userID.ToString();

        baseSessions = baseFolder + "/Sessions";
        baseTemporarySession = baseFolder + "/currentSession.thinc";

        baseUserdata = baseFolder + "/userdata.thinc";

        baseCRT = baseFolder + "/CRT";
        baseTMT = baseFolder + "/TMT";
        baseDSST = baseFolder + "/DSST";
        baseNBack = baseFolder + "/NBACK";
        baseQuestionaire = baseFolder + "/QUESTIONAIRE";

        baseTemp = baseFolder + "/Temp";

        if (!Directory.Exists(baseFolder)) Directory.CreateDirectory(baseFolder);

        if (!Directory.Exists(baseSessions)) Directory.CreateDirectory(baseSessions);

        if (!Directory.Exists(baseCRT)) Directory.CreateDirectory(baseCRT);
        if (!Directory.Exists(baseTMT)) Directory.CreateDirectory(baseTMT);
        if (!Directory.Exists(baseDSST)) Directory.CreateDirectory(baseDSST);
        if (!Directory.Exists(baseNBack)) Directory.CreateDirectory(baseNBack);
        if (!Directory.Exists(baseQuestionaire)) Directory.CreateDirectory(baseQuestionaire);

        if (!Directory.Exists(baseTemp)) Directory.CreateDirectory(baseTemp);

        userData.Load(baseUserdata);
    }

    /// <summary>
    /// Deletes the user folder recursively and rebuilds the empty layout. userData is reset in
    /// memory only, and activeSession is left unchanged. Any exception is logged and returns false.
    /// </summary>
    public bool ClearAllDataOnDisk()
    {
        try
        {
            //Empty folder and re-create required folders
            Directory.Delete(baseFolder, true);

            Directory.CreateDirectory(baseFolder);

            Directory.CreateDirectory(baseSessions);

            Directory.CreateDirectory(baseCRT);
            Directory.CreateDirectory(baseTMT);
            Directory.CreateDirectory(baseDSST);
            Directory.CreateDirectory(baseNBack);
            Directory.CreateDirectory(baseQuestionaire);

            Directory.CreateDirectory(baseTemp);

            //Delete in memory data
            userData = new UserStorage();

            return true;
        }
        catch (System.Exception e)
        {
            Debug.Log("Failed to clear data");
            Debug.Log(e);
        }

        return false;
    }

    public void SaveUserData()
    {
        userData.Save(baseUserdata);
    }

    /// <summary>
    /// The new session is written to currentSession.thinc at once, so HasPendingSession is true
    /// from here until SaveCompletedSession deletes that file.
    /// </summary>
    public void CreateNewSession()
    {
        activeSession = new SessionStorage();
        activeSession.TimeStarted = System.DateTime.Now;
        SaveTemporarySession();
    }

    /// <summary>
    /// Chooses the folder by exact runtime type, so only the five listed storage types map to a
    /// folder.
    /// </summary>
    void SaveCompletedGame(AbstractStorage storage, SessionStorage session)
    {
        string baseLocation = null;
        if (storage.GetType() == typeof(CRTStorage))
        {
            baseLocation = baseCRT;
        }
        else if (storage.GetType() == typeof(TMTStorage))
        {
            baseLocation = baseTMT;
        }
        else if (storage.GetType() == typeof(DSSTStorage))
        {
            baseLocation = baseDSST;
        }
        else if (storage.GetType() == typeof(QuestionaireStorage))
        {
            baseLocation = baseQuestionaire;
        }
        else if (storage.GetType() == typeof(NBackStorage))
        {
            baseLocation = baseNBack;
        }

        string location = baseLocation;
        // Session games take the session id, so session "3" writes CRT/_session_3.thinc.
        if (session != null)
        {
            location = location + "/_session_" + session.SessionFileId;
        }
        else
        {
            // Ad hoc numbering counts every .thinc file in the folder, session files included.
            // With three session files and two ad hoc files, the next file is _adhoc_5.
            var games = Directory.GetFiles(baseLocation, "*.thinc");
            location = location + "/_adhoc_" + games.Length;
        }

        storage.Save(location + ".thinc");
    }

    /// <summary>
    /// Passes no session, so an ad hoc game is written as ad hoc even while a session is open.
    /// </summary>
    public void SaveAdHocGame(AbstractStorage storage)
    {
        SaveCompletedGame(storage, null);
    }

    public int GetTotalSessionsCount()
    {
        var files = Directory.GetFiles(baseSessions, "*.thinc");
        return files.Length;
    }

    /// <summary>
    /// No bounds check: start + count beyond the file count throws. Oldest first, by creation time
    /// as in GetGameData.
    /// </summary>
    public List<SessionStorage> GetSessions(int start, int count)
    {
        var files = Directory.GetFiles(baseSessions, "*.thinc").OrderBy(f => File.GetCreationTime(f)).ToArray();
        List<SessionStorage> sessions = new List<SessionStorage>();
        for (int i = 0; i < count; i++)
        {
            var session = LoadSession(files[start + i]);
            sessions.Add(session);
        }

        return sessions;
    }

    /// <summary>
    /// Chooses which game files readers use: names containing "_session_", names containing
    /// "_adhoc", or all of them.
    /// </summary>
    public enum RetrievalId
    {
        Session,
        Adhoc,
        Both,
    }

    /// <summary>
    /// Applies the same folder choice and name filter as GetGameData but loads no file. Passing its
    /// result as count to GetGameData fetches every match.
    /// </summary>
    public int GetGameDataCount<T>(RetrievalId retrieveId) where T : AbstractStorage
    {
        string location = null;

        if (typeof(T) == typeof(CRTStorage))
        {
            location = baseCRT;
        }
        else if (typeof(T) == typeof(TMTStorage))
        {
            location = baseTMT;
        }
        else if (typeof(T) == typeof(DSSTStorage))
        {
            location = baseDSST;
        }
        else if (typeof(T) == typeof(QuestionaireStorage))
        {
            location = baseQuestionaire;
        }
        else if (typeof(T) == typeof(NBackStorage))
        {
            location = baseNBack;
        }

        var info = new DirectoryInfo(location);
        var fileInfo = info.GetFileSystemInfos("*.thinc");
        var list = fileInfo.OrderBy(f => f.CreationTime);

        int count = 0;

        foreach (var f in list)
        {
            switch (retrieveId)
            {
                case RetrievalId.Both:
                    count++;
                    break;
                case RetrievalId.Adhoc:
                    if (f.FullName.Contains("_adhoc"))
                    {
                        count++;
                    } 
                    break;
                case RetrievalId.Session:
                    if (f.FullName.Contains("_session_"))
                    {
                        count++;
                    }
                    break;
            }
        }

        return count;
    }
    
    /// <summary>
    /// Loads every matching file, oldest first, then returns count of them starting at start;
    /// GetRange throws if start + count exceeds the matches. For example, with five files of which
    /// three are ad hoc, Adhoc with start 1 and count 2 returns the second and third oldest ad hoc
    /// games.
    /// </summary>
    public List<T> GetGameData<T>(int start, int count, RetrievalId retrieveId) where T : AbstractStorage, new()
    {
        string location = null;

        if (typeof(T) == typeof(CRTStorage))
        {
            location = baseCRT;
        }
        else if (typeof(T) == typeof(TMTStorage))
        {
            location = baseTMT;
        }
        else if (typeof(T) == typeof(DSSTStorage))
        {
            location = baseDSST;
        }
        else if (typeof(T) == typeof(QuestionaireStorage))
        {
            location = baseQuestionaire;
        }
        else if (typeof(T) == typeof(NBackStorage))
        {
            location = baseNBack;
        }

        var info = new DirectoryInfo(location);
        var fileInfo = info.GetFileSystemInfos("*.thinc");
        fileInfo = fileInfo.OrderBy(f => f.CreationTime).ToArray();

        List<T> games = new List<T>();
        for (int i = 0; i < fileInfo.Length; i++)
        {
            T game = null;
            switch (retrieveId)
            {
                case RetrievalId.Both:
                    game = AbstractStorage.Load<T>(fileInfo[i].FullName);
                    break;
                case RetrievalId.Adhoc:
                    if (fileInfo[i].FullName.Contains("_adhoc"))
                    {
                        game = AbstractStorage.Load<T>(fileInfo[i].FullName);
                    }
                    break;
                case RetrievalId.Session:
                    if (fileInfo[i].FullName.Contains("_session_"))
                    {
                        game = AbstractStorage.Load<T>(fileInfo[i].FullName);
                    }
                    break;
            }
            if (game != null)
            {
                games.Add(game);
            }      
        }

        return games.GetRange(start, count);
    }

    /// <summary>
    /// Game files are found by the session's SessionFileId, so session "3" reads _session_3.thinc
    /// from each of the five game folders.
    /// </summary>
    SessionStorage LoadSession(string path)
    {
        SessionStorage session = AbstractStorage.Load<SessionStorage>(path);

        session.CRT = AbstractStorage.Load<CRTStorage>(baseCRT + "/_session_" + session.SessionFileId + ".thinc");
        session.DSST = AbstractStorage.Load<DSSTStorage>(baseDSST  + "/_session_" + session.SessionFileId + ".thinc");
        session.NBack = AbstractStorage.Load<NBackStorage>(baseNBack+ "/_session_" + session.SessionFileId + ".thinc");
        session.Questionaire = AbstractStorage.Load<QuestionaireStorage>(baseQuestionaire + "/_session_" + session.SessionFileId + ".thinc");
        session.TMT = AbstractStorage.Load<TMTStorage>(baseTMT + "/_session_" + session.SessionFileId + ".thinc");

        return session;
    }

    /// <summary>
    /// True while currentSession.thinc exists; CreateNewSession writes that file and
    /// SaveCompletedSession deletes it.
    /// </summary>
    public bool HasPendingSession()
    {
        return File.Exists(baseTemporarySession);
    }

    /// <summary>
    /// activeSession and all five of its games must be non-null, because SaveCompletedGame calls
    /// GetType on each game.
    /// </summary>
    public void SaveCompletedSession()
    {
        activeSession.TimeCompleted = System.DateTime.Now;

        var files = Directory.GetFiles(baseSessions, "*.thinc");
        // The id is the number of session files saved before this one, so the first session is "0"
        // and the next is "1". The same id names the session's five game files.
        activeSession.SessionFileId = files.Length.ToString();

        activeSession.Save(baseSessions + "/ " + activeSession.SessionFileId + ".thinc");

        SaveCompletedGame(activeSession.CRT, activeSession);
        SaveCompletedGame(activeSession.DSST, activeSession);
        SaveCompletedGame(activeSession.NBack, activeSession);
        SaveCompletedGame(activeSession.Questionaire, activeSession);
        SaveCompletedGame(activeSession.TMT, activeSession);

        // Cleared before the temporary file is deleted, so ActiveSession is null afterwards.
        activeSession = null;

        File.Delete(baseTemporarySession);
    }

    /// <summary>
    /// Writes the session to currentSession.thinc and each game already set to a file in Temp that
    /// has no extension. Unset games are skipped, so an earlier Temp file for that game stays in
    /// place.
    /// </summary>
    public void SaveTemporarySession()
    {
        activeSession.Save(baseTemporarySession);

        if (activeSession.CRT != null)
        {
            activeSession.CRT.Save(baseTemp + "/CRT");
        }
        if (activeSession.TMT != null)
        {
            activeSession.TMT.Save(baseTemp + "/TMT");
        }
        if (activeSession.NBack != null)
        {
            activeSession.NBack.Save(baseTemp + "/NBack");
        }
        if (activeSession.DSST != null)
        {
            activeSession.DSST.Save(baseTemp + "/DSST");
        }
        if (activeSession.Questionaire != null)
        {
            activeSession.Questionaire.Save(baseTemp + "/Questionaire");
        }
    }

    /// <summary>
    /// LoadSession reads the checkpoint and tries the _session_ files for its id. The five game
    /// fields are then overwritten with the Temp copies that SaveTemporarySession wrote.
    /// </summary>
    public void RestoreTemporarySession()
    {
        activeSession = LoadSession(baseTemporarySession);
        activeSession.CRT = AbstractStorage.Load<CRTStorage>(baseTemp + "/CRT");
        activeSession.DSST = AbstractStorage.Load<DSSTStorage>(baseTemp + "/DSST");
        activeSession.NBack = AbstractStorage.Load<NBackStorage>(baseTemp + "/NBack");
        activeSession.Questionaire = AbstractStorage.Load<QuestionaireStorage>(baseTemp + "/Questionaire");
        activeSession.TMT = AbstractStorage.Load<TMTStorage>(baseTemp + "/TMT");
    }
}
