// Stand-in for the Unity engine's WWW, WWWForm and UnityWebRequest: real HTTP, done synchronously when the request is made.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace UnityEngine
{
    // One HTTP exchange. NetworkError is set when no response came; otherwise Code, Reason and Data are the response's, error statuses included.
    internal class HttpExchange
    {
        public long Code;
        public string Reason;
        public byte[] Data = new byte[0];
        public string NetworkError;

        public static HttpExchange Send(string url, string method, byte[] body, IDictionary<string, string> headers)
        {
            var result = new HttpExchange();
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = method;
                request.Proxy = null;
                // Requests here give up after 30 seconds with "Request timeout". Unity's
                // UnityWebRequest has no time limit unless its timeout is set, and the
                // UnityWebRequest here offers no timeout to change.
                request.Timeout = 30000;
                if (headers != null)
                    foreach (KeyValuePair<string, string> h in headers)
                    {
                        switch (h.Key.ToLowerInvariant())
                        {
                            case "content-type": request.ContentType = h.Value; break;
                            case "accept": request.Accept = h.Value; break;
                            case "user-agent": request.UserAgent = h.Value; break;
                            default: request.Headers[h.Key] = h.Value; break;
                        }
                    }
                if (body != null)
                {
                    if (request.ContentType == null)
                        request.ContentType = "application/x-www-form-urlencoded";
                    request.ContentLength = body.Length;
                    using (Stream s = request.GetRequestStream())
                        s.Write(body, 0, body.Length);
                }
                HttpWebResponse response;
                try
                {
                    response = (HttpWebResponse)request.GetResponse();
                }
                catch (WebException e) when (e.Response is HttpWebResponse)
                {
                    response = (HttpWebResponse)e.Response;
                }
                using (response)
                {
                    result.Code = (long)response.StatusCode;
                    result.Reason = string.IsNullOrEmpty(response.StatusDescription) ? response.StatusCode.ToString() : response.StatusDescription;
                    var buffer = new MemoryStream();
                    using (Stream s = response.GetResponseStream())
                        s.CopyTo(buffer);
                    result.Data = buffer.ToArray();
                }
            }
            catch (WebException e)
            {
                result.NetworkError =
                    e.Status == WebExceptionStatus.NameResolutionFailure ? "Cannot resolve destination host" :
                    e.Status == WebExceptionStatus.Timeout ? "Request timeout" :
                    e.Status == WebExceptionStatus.TrustFailure || e.Status == WebExceptionStatus.SecureChannelFailure ? "Unable to complete SSL connection" :
                    "Cannot connect to destination host";
            }
            catch (Exception e) when (e is UriFormatException || e is NotSupportedException || e is ArgumentException)
            {
                result.NetworkError = "Malformed URL";
            }
            catch (Exception)
            {
                result.NetworkError = "Cannot connect to destination host";
            }
            return result;
        }
    }

    public class WWW : CustomYieldInstruction
    {
        readonly HttpExchange exchange;

        // A null postData makes a GET, any other a POST.
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            exchange = HttpExchange.Send(url, postData == null ? "GET" : "POST", postData, headers);
        }

        /// <summary>
        /// Always false because the request already finished in the constructor, so a coroutine
        /// that yields this never waits; in Unity, keepWaiting stays true until the download is
        /// done.
        /// </summary>
        public override bool keepWaiting { get { return false; } }

        public string text { get { return Encoding.UTF8.GetString(exchange.Data); } }

        // null on success; the transport error; or "<code> <reason>" for an HTTP status of 400 or more.
        public string error
        {
            get
            {
                if (exchange.NetworkError != null)
                    return exchange.NetworkError;
                if (exchange.Code >= 400)
                    return exchange.Code + " " + exchange.Reason;
                return null;
            }
        }
    }

    public class WWWForm
    {
        readonly StringBuilder fields = new StringBuilder();

        public void AddField(string fieldName, string value)
        {
            if (fields.Length > 0)
                fields.Append('&');
            fields.Append(Encode(fieldName)).Append('=').Append(Encode(value ?? ""));
        }

        static string Encode(string s) { return Uri.EscapeDataString(s).Replace("%20", "+"); }

        public byte[] data { get { return Encoding.UTF8.GetBytes(fields.ToString()); } }

        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        HttpExchange exchange;

        public UnityWebRequest(string url, string method) : this(url, method, null, null) { }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer(), null); }

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }

        public void SetRequestHeader(string name, string value) { headers[name] = value; }

        // Sends at once; the returned operation is already done.
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var h = new Dictionary<string, string>(headers);
            byte[] body = uploadHandler != null ? uploadHandler.data ?? new byte[0] : null;
            if (body != null && uploadHandler.contentType != null && !h.ContainsKey("Content-Type"))
                h["Content-Type"] = uploadHandler.contentType;
            exchange = HttpExchange.Send(url, method, body, h);
            if (downloadHandler != null)
                downloadHandler.data = exchange.Data;
            return new UnityWebRequestAsyncOperation();
        }

        public long responseCode { get { return exchange == null ? 0 : exchange.Code; } }
        public bool isNetworkError { get { return exchange != null && exchange.NetworkError != null; } }
        public bool isHttpError { get { return exchange != null && exchange.NetworkError == null && exchange.Code >= 400; } }

        // The transport error, or "HTTP/1.1 <code> <reason>" for an HTTP status of 400 or more.
        public string error
        {
            get
            {
                if (isNetworkError)
                    return exchange.NetworkError;
                if (isHttpError)
                    return "HTTP/1.1 " + exchange.Code + " " + exchange.Reason;
                return null;
            }
        }

        /// <summary>
        /// Does nothing, unlike Unity, which frees the request's native resources. Here the request
        /// and its handlers stay readable after disposal.
        /// </summary>
        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation() { isDone = true; }
    }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text { get { return data == null ? null : Encoding.UTF8.GetString(data); } }
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class UploadHandler
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }
}
