/*
 * Registers the app with a management-portal server and keeps its OAuth tokens current. A QR
 * string is either a URL, which RegisterV2_CR fetches to learn a base URL and refresh token, or
 * JSON that carries the refresh token directly; both paths end in Register_CR. Register_CR
 * exchanges the token, reads the user name from the access token, registers or reuses a source,
 * reads the project name, then hands off to RefreshRefreshToken_CR, which calls success. Results
 * go into RadarPrefs, whose BaseURL steers ServerURL for every later request, and nested
 * coroutines return data by filling a response object passed in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using JWT;
using UnityEngine;
using UnityEngine.Networking;

// Service REST endpoint paths, as documented in Swagger.
// GET /api/subjects/{subjectLogin}
// POST /api/subjects/{subjectLogin}/sources
// POST /oauth/token?[grant_type=refresh_token, refresh_token=refreshToken]

/**
 * Supports sending data to the server.
 * - Use Register(QR-code) to get a token from the server to send data.
 * - After a registration is obtained, RefreshRefreshToken can be
 *   used to refresh the credentials.
 * - Then, use RadarSubmissionHandler to submit data.
 */
public class RadarRegistrationHandler : Singleton<RadarRegistrationHandler>
{
    /// <summary>
    /// Fallback root used when no base URL is stored, built once from RadarConfig.serverURL when
    /// the class is first used.
    /// </summary>
    private static readonly string serverURLV1 = string.Format("{0}managementportal/", RadarConfig.serverURL);
    private string ServerURL
    {
        get
        {
            if (!string.IsNullOrEmpty(RadarPrefs.BaseURL))
            {
                return $"{RadarPrefs.BaseURL}managementportal/";
            }
            return serverURLV1;
        }
    }

    /// <summary>
    /// Body of the URL-style QR lookup; RegisterV2_CR reads only refreshToken and baseUrl from it.
    /// </summary>
    [Serializable]
    private class QRResponseV2
    {
        public string refreshToken;
        public string baseUrl;
        public string privacyPolicyUrl;
    }

    /// <summary>
    /// Fields taken from the decoded access-token payload; user_name becomes the subject login in
    /// the sources URL.
    /// </summary>
    [Serializable]
    private class AccessTokenDecoded
    {
        public string user_name;
        public string[] sources;
    }

    /// <summary>
    /// Filled by GetAcessToken_CR: both tokens on success, or error with the request's error text
    /// on failure; callers treat a missing token as failure.
    /// </summary>
    [Serializable]
    private class GetAcessToken_Response
    {
        public string access_token;
        public string refresh_token;
        public string error;
    }

    // register_source returns 409 conflict,
    // if there is an existing source already registered.
    // we are looking for it and reusing it, if existing
    [Serializable]
    private class RegisterSource_Response
    {
        public string sourceId;
        public string sourceName;
        /// <summary>
        /// Set only when an existing source was reused after a 409, and passed to success as
        /// Warnings.CODE409.
        /// </summary>
        public bool warning409;
    }

    [Serializable]
    private class GetSubject_Response
    {
        public SubjectProject project = new SubjectProject();
    }

    /// <summary>
    /// JSON posted to register a source; its sourceTypeModel must match the model compared in
    /// RegisterSource_CR, or a 409 can never be resolved by reuse.
    /// </summary>
    private readonly string registerSourceBody = "{\"sourceTypeCatalogVersion\": \"v1\", \"sourceTypeProducer\": \"App\", \"sourceTypeModel\": \"JALRALIN-IT\"}";
    [Serializable]
    private class SubjectProject
    {
        public string projectName;
    }

    [Serializable]
    private class SubjectSource
    {
        public string sourceId;
        public string sourceTypeModel;
    }

    [Serializable]
    private class GetSubjectSources_Response
    {
        /// <summary>
        /// Starts as an empty array so a response without sources still leaves a non-null value to
        /// iterate.
        /// </summary>
        public SubjectSource[] sources = new SubjectSource[]{};
    }

    /// <summary>
    /// Shape of a JSON QR code; only refreshToken is taken from it.
    /// </summary>
    [Serializable]
    private struct QRStringObject
    {
        public string refreshToken;
    }

    /// <summary>
    /// Passed to success: CODE409 means an already registered source was reused.
    /// </summary>
    public enum Warnings
    {
        NONE,
        CODE409
    }
    /// <summary>
    /// Passed to failure: QRCODE for unparsable input, REFRESH_TOKEN when the token endpoint's
    /// error mentions 401, CODE410 when the QR lookup answers 410, OTHER for everything else.
    /// </summary>
    public enum Errors
    {
        QRCODE,
        REFRESH_TOKEN,
        CODE410,
        OTHER
    }

    /**
     * Register a user token.
     * @param serverURL: URL of the RADAR-servers
     * @param token: the user token from the ManagementPortal.
     * @param success: function to run when success the registration is
     * @param failure: function to run when something went wrong in the registration
     **/
    public static void Register(string serverURL, string token, Action<RadarRegistrationHandler.Warnings> success, Action<RadarRegistrationHandler.Errors> failure)
    {
        if (!serverURL.StartsWith("http://", StringComparison.InvariantCultureIgnoreCase) && !serverURL.StartsWith("https://", StringComparison.InvariantCultureIgnoreCase))
        {
            serverURL = "https://" + serverURL;
        }
        // Validate input
        string url;
        if (Uri.TryCreate(serverURL.Trim(), UriKind.Absolute, out Uri qrURL))
        {
            qrURL = new Uri(qrURL, new Uri("managementportal/api/meta-token/" + token.Trim(), UriKind.Relative));
            url = qrURL.ToString();
        }
        else
        {
            failure(Errors.QRCODE);
            return;
        }
        // The built URL starts with a scheme, so the other overload takes the RegisterV2_CR route.
        Register(url, success, failure);
    }

    public static void Register(string QRString, Action<RadarRegistrationHandler.Warnings> success, Action<RadarRegistrationHandler.Errors> failure)
    {
        // Stops any running registration or refresh before starting over; this happens even when a
        // callback is null and the method then returns.
        Singleton<RadarRegistrationHandler>.Instance.StopAllCoroutines(); // in case we are currently in the refresh loop
        // Test if callback are null before proceeding
        if (success == null || failure == null)
        {
            return;
        }

        // Clears the stored base URL so ServerURL falls back to the configured server until a URL
        // lookup stores a new one.
        RadarPrefs.BaseURL = "";
        if (QRString.StartsWith("http://", StringComparison.InvariantCultureIgnoreCase) || QRString.StartsWith("https://", StringComparison.InvariantCultureIgnoreCase))
        {
            Singleton<RadarRegistrationHandler>.Instance.StartCoroutine(Instance.RegisterV2_CR(QRString, success, failure));
            return;
        }

        QRStringObject newQR;
        try
        {
            // Malformed JSON throws and reports QRCODE; valid JSON without refreshToken is not
            // caught here.
            newQR = JsonUtility.FromJson<QRStringObject>(QRString);
        } catch (System.Exception)
        {
            failure(Errors.QRCODE);
            return;
        }
        Singleton<RadarRegistrationHandler>.Instance.StartCoroutine(Instance.Register_CR(newQR.refreshToken, success, failure));
    }

    // coroutine to trigger the refresh of a refresh token.
    // can be used if the following returns an error of type "REFRESH_TOKEN", which means
    // previous registration was not successfull
    public static void RefreshRefreshToken(Action<RadarRegistrationHandler.Warnings> success, Action<RadarRegistrationHandler.Errors> failure)
    {
        // Test if callbacks are null before proceeding
        if (success == null || failure == null)
        {
            return;
        }

        // Stops any running registration or refresh so only one token exchange runs, using the
        // refresh token stored in RadarPrefs.
        Singleton<RadarRegistrationHandler>.Instance.StopAllCoroutines();
        Singleton<RadarRegistrationHandler>.Instance.StartCoroutine(
            Instance.RefreshRefreshToken_CR(RadarPrefs.RefreshToken, success, failure));
    }

    /// <summary>
    /// Same as RefreshRefreshToken, but a caller's coroutine can yield on it to wait for the
    /// refresh to finish.
    /// </summary>
    public static IEnumerator RefreshRefreshToken_CR(Action<RadarRegistrationHandler.Warnings> success, Action<RadarRegistrationHandler.Errors> failure)
    {
        // Test if callbacks are null before proceeding
        if (success == null || failure == null)
        {
            yield break;
        }
        Singleton<RadarRegistrationHandler>.Instance.StopAllCoroutines();
        yield return Singleton<RadarRegistrationHandler>.Instance.StartCoroutine(Instance.RefreshRefreshToken_CR(RadarPrefs.RefreshToken, success, failure));
    }

    /// <summary>
    /// Fetches the QR URL and retries about once a second for up to 10 real-time seconds while it
    /// fails; a 410 status, or a body containing 410, stops at once with CODE410.
    /// </summary>
    private IEnumerator RegisterV2_CR(string url, Action<RadarRegistrationHandler.Warnings> success, Action<RadarRegistrationHandler.Errors> failure)
    {
        UnityWebRequest request;

        // This loop catches if the server is not responding
        request = UnityWebRequest.Get(url);
        yield return request.SendWebRequest();
        // wait for 10 seconds for the thing to work
        float retryStart = Time.realtimeSinceStartup;
        while ((request.isNetworkError || request.isHttpError) && Time.realtimeSinceStartup - retryStart < 10)
        {
            RadarPrefs.BaseURL = "";
            if (request.responseCode == 410 || request.downloadHandler.text.Contains("410"))
            {
                failure(Errors.CODE410);
                yield break;
            }

            yield return new WaitForSecondsRealtime(1);
            
            request = UnityWebRequest.Get(url);
            yield return request.SendWebRequest();
        }

        // After the retries, any failure other than 409 reports OTHER; a 409 response body is
        // still parsed below.
        if (request.isNetworkError || request.isHttpError)
        {
            if (request.responseCode != 409)
            {
                failure(RadarRegistrationHandler.Errors.OTHER);
                yield break;
            }
        }
        
        // extract the fields from the GET response
        QRResponseV2 qr_response = new QRResponseV2();
        JsonUtility.FromJsonOverwrite(request.downloadHandler.text, qr_response);
        
        // Without a baseUrl the lookup counts as failed, and the cleared BaseURL keeps later
        // requests on the configured server.
        if (string.IsNullOrEmpty(qr_response.baseUrl))
        {
            RadarPrefs.BaseURL = "";
            failure(RadarRegistrationHandler.Errors.OTHER);
            yield break;
        }

        // Stored before Register_CR starts so its token and api requests all go to the returned
        // server.
        RadarPrefs.BaseURL = qr_response.baseUrl;

        // now, call the V1 registration
        Singleton<RadarRegistrationHandler>.Instance.StartCoroutine(Instance.Register_CR(qr_response.refreshToken, success, failure));
    }

    /// <summary>
    /// Runs the steps in order, each saving its result to RadarPrefs before the next step needs it:
    /// tokens, user ID, source ID, project name. The first empty result reports OTHER and stops.
    /// </summary>
    private IEnumerator Register_CR(string refreshToken, Action<RadarRegistrationHandler.Warnings> success, Action<RadarRegistrationHandler.Errors> failure)
    {
        //Default callbacks are handled here
        GetAcessToken_Response refreshTokenResponse = new GetAcessToken_Response();

        yield return StartCoroutine(GetAcessToken_CR(refreshToken, refreshTokenResponse));
        if (string.IsNullOrEmpty(refreshTokenResponse.access_token) || string.IsNullOrEmpty(refreshTokenResponse.refresh_token))
        {
            failure?.Invoke(RadarRegistrationHandler.Errors.OTHER);
            yield break;
        }

        // Saved now because GetProjectName_CR and GetExistingSourceId_CR read the access token
        // from RadarPrefs.
        RadarPrefs.AccessToken = refreshTokenResponse.access_token;
        RadarPrefs.RefreshToken = refreshTokenResponse.refresh_token;

        // Get subject ID
        string unsafeString = JsonWebToken.Decode(refreshTokenResponse.access_token, "", false);
        // The payload from JsonWebToken.Decode is parsed here only for user_name.
        AccessTokenDecoded aTD = JsonUtility.FromJson<AccessTokenDecoded>(unsafeString);
        if (string.IsNullOrEmpty(aTD.user_name))
        {
            failure?.Invoke(RadarRegistrationHandler.Errors.OTHER);
            yield break;
        }
        // Saved now because GetProjectName_CR and GetExistingSourceId_CR build their URLs from
        // RadarPrefs.UserID.
        RadarPrefs.UserID = aTD.user_name;
        
        // Register a source
        RegisterSource_Response sourceCreated = new RegisterSource_Response();

        // On a 409, RegisterSource_CR looks up an existing source instead, so sourceId can come
        // from either path.
        yield return StartCoroutine(RegisterSource_CR(refreshTokenResponse.access_token, aTD.user_name, sourceCreated));
        if (string.IsNullOrEmpty(sourceCreated.sourceId))
        {
            failure?.Invoke(RadarRegistrationHandler.Errors.OTHER);
            yield break;
        }
        RadarPrefs.SourceId = sourceCreated.sourceId;

        // Get Project ID
        GetSubject_Response subjectProject = new GetSubject_Response();

        yield return StartCoroutine(GetProjectName_CR(subjectProject));
        if (string.IsNullOrEmpty(subjectProject.project.projectName))
        {
            failure?.Invoke(RadarRegistrationHandler.Errors.OTHER);
            yield break;
        }
        RadarPrefs.ProjectId = subjectProject.project.projectName;

        // One more exchange with the just-stored refresh token; it carries the 409 flag into the
        // success warning.
        StartCoroutine(RefreshRefreshToken_CR(RadarPrefs.RefreshToken, success, failure, sourceCreated.warning409));
    }

    /// <summary>
    /// Exchanges the refresh token and stores both new tokens. An error text containing 401 reports
    /// REFRESH_TOKEN, any other failure OTHER, and success reports CODE409 only when hasWarning409
    /// is set.
    /// </summary>
    private IEnumerator RefreshRefreshToken_CR(string refreshToken, Action<RadarRegistrationHandler.Warnings> success, Action<RadarRegistrationHandler.Errors> failure, bool hasWarning409 = false)
    {
        //Default callbacks are handled here
        GetAcessToken_Response refreshTokenResponse = new GetAcessToken_Response();

        yield return StartCoroutine(GetAcessToken_CR(refreshToken, refreshTokenResponse));

        if (string.IsNullOrEmpty(refreshTokenResponse.access_token) || string.IsNullOrEmpty(refreshTokenResponse.refresh_token))
        {
            if (failure != null)
            {
                if (!string.IsNullOrEmpty(refreshTokenResponse.error) && refreshTokenResponse.error.Contains("401"))
                {

                    failure(RadarRegistrationHandler.Errors.REFRESH_TOKEN);
                }
                else
                {
                    failure(RadarRegistrationHandler.Errors.OTHER);
                }
            }
            yield break;
        }

        RadarPrefs.AccessToken = refreshTokenResponse.access_token;
        RadarPrefs.RefreshToken = refreshTokenResponse.refresh_token;

        success?.Invoke(hasWarning409 ? Warnings.CODE409 : Warnings.NONE);
    }

    /// <summary>
    /// Posts a refresh_token grant to oauth/token with Basic client authentication and fills the
    /// passed object; it never reports back itself, so callers inspect the tokens afterwards.
    /// </summary>
    private IEnumerator GetAcessToken_CR(string refreshToken, GetAcessToken_Response getAcessToken_Response)
    {
        if (getAcessToken_Response == null)
        {
            yield break;
        }

        WWWForm getAccessForm = new WWWForm();
        getAccessForm.AddField("grant_type", "refresh_token");
        getAccessForm.AddField("refresh_token", refreshToken);

        // Starting from the form's headers keeps its content type while adding Authorization.
        Dictionary<string, string> getAccessHeaders = getAccessForm.headers;
        getAccessHeaders["Authorization"] = "Basic " + Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes("CLIENT_ID:CLIENT_SECRET"));
        WWW request = new WWW(this.ServerURL + "oauth/token", getAccessForm.data, getAccessHeaders);

        yield return request;

        // On error only the error text is filled; RefreshRefreshToken_CR searches it for 401.
        if (!string.IsNullOrEmpty(request.error))
        {
            getAcessToken_Response.error = request.error;
            yield break;
        }

        // extract the fields from the GET response
        JsonUtility.FromJsonOverwrite(request.text, getAcessToken_Response);
    }

    /// <summary>
    /// Posts registerSourceBody to the subject's sources endpoint. A 409 in the error text means a
    /// source exists already: the subject's sources are fetched, and the first whose
    /// sourceTypeModel matches is reused and flagged. Any other error, or no match, leaves sourceId
    /// empty so Register_CR fails.
    /// </summary>
    private IEnumerator RegisterSource_CR(string accessToken, string subPath, RegisterSource_Response sourceIDResponse)
    {
        string url = ServerURL + "api/subjects/" + subPath + "/sources";
        UTF8Encoding utf8Encoding = new UTF8Encoding();
        Dictionary<string, string> registerSourceHeader = new Dictionary<string, string>();
        registerSourceHeader.Add("Content-Type", "application/json");
        registerSourceHeader.Add("Authorization", "Bearer " + accessToken);
        WWW request = new WWW(url, utf8Encoding.GetBytes(registerSourceBody), registerSourceHeader);
        yield return request;

        if (!string.IsNullOrEmpty(request.error))
        {
            if (request.error.Contains("409"))
            {
                GetSubjectSources_Response subjectSourcesResponse = new GetSubjectSources_Response();
                yield return StartCoroutine(GetExistingSourceId_CR(subjectSourcesResponse));
                if (subjectSourcesResponse.sources != null && subjectSourcesResponse.sources.Length > 0)
                {
                    foreach (var source in subjectSourcesResponse.sources)
                    {
                        if(source.sourceTypeModel == "JALRALIN-IT")
                        {
                            sourceIDResponse.sourceId = source.sourceId;
                            sourceIDResponse.warning409 = true;
                            yield break;
                        }
                        Debug.Log(source);
                    }
                }

            }
            yield break;

        }

        // On success the response fills sourceId and sourceName.
        JsonUtility.FromJsonOverwrite(request.text, sourceIDResponse);
    }

    /// <summary>
    /// Reads the subject record with the stored user ID and access token; on error projectName
    /// stays null, which Register_CR treats as failure.
    /// </summary>
    private IEnumerator GetProjectName_CR(GetSubject_Response subjectResponse)
    {
        string url = ServerURL + "api/subjects/" + RadarPrefs.UserID;
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/json");
        headers.Add("Authorization", "Bearer " + RadarPrefs.AccessToken);
        WWW request = new WWW(url, null, headers);
        yield return request;

        if (!string.IsNullOrEmpty(request.error))
        {
            yield break;
        }

        JsonUtility.FromJsonOverwrite(request.text, subjectResponse);
    }

    /// <summary>
    /// Reads the same subject record as GetProjectName_CR, this time for its sources list; on error
    /// the array stays empty.
    /// </summary>
    private IEnumerator GetExistingSourceId_CR(GetSubjectSources_Response subjectSourcesResponse)
    {
        string url = ServerURL + "api/subjects/" + RadarPrefs.UserID;
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/json");
        headers.Add("Authorization", "Bearer " + RadarPrefs.AccessToken);
        WWW request = new WWW(url, null, headers);
        yield return request;

        if (!string.IsNullOrEmpty(request.error))
        {
            yield break;
        }

        JsonUtility.FromJsonOverwrite(request.text, subjectSourcesResponse);
    }
}
