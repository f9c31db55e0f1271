using System;
using UnityEngine;

namespace THINC
{
    /// <summary>
    /// Sends each test's results to the partner's server, then calls back with the outcome.
    /// </summary>
    public class WebSubmission : Singleton<WebSubmission>
    {
        public void SubmitDataPDQ(DataSubmissionPDQ data, Action onSuccess, Action onFail) { }
        public void SubmitDataCRT(DataSubmissionCRT data, Action onSuccess, Action onFail) { }
        public void SubmitDataTBT(DataSubmissionTBT data, Action onSuccess, Action onFail) { }
        public void SubmitDataDSS(DataSubmissionDSS data, Action onSuccess, Action onFail) { }
        public void SubmitDataTMT(DataSubmissionTMT data, Action onSuccess, Action onFail) { }
    }
}
