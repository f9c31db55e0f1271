/*
 * Keeps six session strings (tokens, IDs, project and base URL) in static fields mirrored to
 * PlayerPrefs. Init loads all six before the first scene. Getters return the cached field, and
 * setters write both the field and PlayerPrefs.
 */
using UnityEngine;

public class RadarPrefs
{
    /// <summary>
    /// These are the PlayerPrefs key names. Changing one makes previously saved values unreachable,
    /// since Init reads by these keys.
    /// </summary>
    private class RadarPlayerPrefs
    {
        public static readonly string AccessToken = "RADAR:AccessToken";
        public static readonly string RefreshToken = "RADAR:RefreshToken";
        public static readonly string SourceID = "RADAR:SourceID";
        /// <summary>
        /// The UserID property is saved under the SubID key, not a UserID key.
        /// </summary>
        public static readonly string UserID = "RADAR:SubID";
        public static readonly string ProjectId = "RADAR:ProjectId";
        public static readonly string BaseURL = "RADAR:BaseURL";
    }

    public static string BaseURL
    {
        get
        {
            return baseURL;
        }
        set
        {
            // Unlike the other setters, BaseURL does not skip null or empty values, so it is the
            // only one that can be cleared.
            baseURL = value;
            PlayerPrefs.SetString(RadarPlayerPrefs.BaseURL, value);
        }
    }

    public static string AccessToken
    {
        get
        {
            return accessToken;
        }
        set
        {
            // A null or empty value is ignored, so the last stored token stays in place; this
            // property cannot be cleared through its setter.
            if (string.IsNullOrEmpty(value))
                return;
            accessToken = value;
            // SetString only stages the value; it reaches disk on PlayerPrefs.Save or a normal
            // application quit.
            PlayerPrefs.SetString(RadarPlayerPrefs.AccessToken, value);
        }
    }

    public static string ProjectId
    {
        get
        {
            return projectId;
        }
        set
        {
            if (string.IsNullOrEmpty(value))
                return;
            projectId = value;
            PlayerPrefs.SetString(RadarPlayerPrefs.ProjectId, value);
        }
    }

    public static string SourceId
    {
        get
        {
            return sourceId;
        }
        set
        {
            if (string.IsNullOrEmpty(value))
                return;
            sourceId = value;
            PlayerPrefs.SetString(RadarPlayerPrefs.SourceID, value);
        }
    }

    public static string UserID
    {
        get
        {
            return userId;
        }
        set
        {
            if (string.IsNullOrEmpty(value))
                return;
            userId = value;
            PlayerPrefs.SetString(RadarPlayerPrefs.UserID, value);
        }
    }

    public static string RefreshToken
    {
        get
        {
            return refreshToken;
        }
        set
        {
            if (string.IsNullOrEmpty(value))
                return;
            refreshToken = value;
            PlayerPrefs.SetString(RadarPlayerPrefs.RefreshToken, value);
        }
    }

    private static string refreshToken;
    private static string accessToken;
    private static string projectId;
    private static string sourceId;
    private static string userId;
    private static string baseURL;

    /// <summary>
    /// BeforeSceneLoad makes Unity call this once at startup, before the first scene's Awake
    /// methods, so the getters are filled before scene code reads them. Missing keys load as empty
    /// strings.
    /// </summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    private static void Init()
    {
        accessToken = PlayerPrefs.GetString(RadarPlayerPrefs.AccessToken, "");
        refreshToken = PlayerPrefs.GetString(RadarPlayerPrefs.RefreshToken, "");
        sourceId = PlayerPrefs.GetString(RadarPlayerPrefs.SourceID, "");
        userId = PlayerPrefs.GetString(RadarPlayerPrefs.UserID, "");
        projectId = PlayerPrefs.GetString(RadarPlayerPrefs.ProjectId, "");
        baseURL = PlayerPrefs.GetString(RadarPlayerPrefs.BaseURL, "");
    }
}
