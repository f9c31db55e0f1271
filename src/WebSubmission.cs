using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

namespace THINC
{
    /// <summary>
    /// Sends each test's results to the partner's server, then calls back with the outcome.
    /// </summary>
    public class WebSubmission : Singleton<WebSubmission>
    {
        /// <summary>
        /// PlayerPrefs key of the partner server's base URL; the default is used when none is stored.
        /// </summary>
        public static readonly string ServerURLKey = "PartnerURL";
        public static readonly string defaultServerURL = "https://partner-server.example";

        public void SubmitDataPDQ(DataSubmissionPDQ data, Action onSuccess, Action onFail)
        {
            StartCoroutine(Submit_CR("pdq", JsonUtility.ToJson(data), onSuccess, onFail));
        }

        public void SubmitDataCRT(DataSubmissionCRT data, Action onSuccess, Action onFail)
        {
            StartCoroutine(Submit_CR("crt", JsonUtility.ToJson(data), onSuccess, onFail));
        }

        public void SubmitDataTBT(DataSubmissionTBT data, Action onSuccess, Action onFail)
        {
            StartCoroutine(Submit_CR("tbt", JsonUtility.ToJson(data), onSuccess, onFail));
        }

        public void SubmitDataDSS(DataSubmissionDSS data, Action onSuccess, Action onFail)
        {
            StartCoroutine(Submit_CR("dss", JsonUtility.ToJson(data), onSuccess, onFail));
        }

        public void SubmitDataTMT(DataSubmissionTMT data, Action onSuccess, Action onFail)
        {
            StartCoroutine(Submit_CR("tmt", JsonUtility.ToJson(data), onSuccess, onFail));
        }

        /// <summary>
        /// Posts one test's JSON to &lt;base URL&gt;/partner/&lt;test&gt;; any transport or HTTP error calls
        /// onFail, otherwise onSuccess.
        /// </summary>
        private IEnumerator Submit_CR(string test, string json, Action onSuccess, Action onFail)
        {
            string url = PlayerPrefs.GetString(ServerURLKey, defaultServerURL) + "/partner/" + test;
            UnityWebRequest request = new UnityWebRequest(url, "POST", new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(json)));
            request.SetRequestHeader("Content-Type", "application/json");

            yield return request.SendWebRequest();

            if (request.isNetworkError || request.isHttpError)
            {
                Debug.Log(request.error);
                onFail();
            }
            else
            {
                onSuccess();
            }
        }
    }
}
