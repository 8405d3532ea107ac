// Stands in for UnityEngine.Networking's UnityWebRequest: real HTTP through HttpClient, the exchange done before SendWebRequest returns (a yield on it resumes on the next frame of virtual time); the setting WEB_REQUEST_BASE_URL, when set, replaces scheme, host and port.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public abstract class UploadHandler
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public abstract class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text { get { return data == null ? null : Encoding.UTF8.GetString(data); } }
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal void Finish() { isDone = true; }
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbPOST = "POST";

        /// <summary>
        /// HttpClient gives up after its default 100 seconds, while a UnityWebRequest waits without
        /// limit unless its timeout is set.
        /// </summary>
        static readonly HttpClient client = new HttpClient();

        readonly Dictionary<string, string> headers = new Dictionary<string, string>();

        public string url, method;
        public UploadHandler uploadHandler;
        public DownloadHandler downloadHandler;
        public string error { get; private set; }

        public static UnityWebRequest Post(string uri, string postData)
        {
            var upload = new UploadHandlerRaw(Encoding.UTF8.GetBytes(Uri.EscapeDataString(postData))) { contentType = "application/x-www-form-urlencoded" };
            return new UnityWebRequest { url = uri, method = kHttpVerbPOST, uploadHandler = upload, downloadHandler = new DownloadHandlerBuffer() };
        }

        public void SetRequestHeader(string name, string value) { headers[name] = value; }

        // Releases the request and its handlers; neither is used afterwards.
        public void Dispose() { uploadHandler = null; downloadHandler = null; headers.Clear(); }

        /// <summary>
        /// Each call sends the request again, while UnityWebRequest throws
        /// InvalidOperationException when one request is sent twice.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var operation = new UnityWebRequestAsyncOperation();
            var message = new HttpRequestMessage(new HttpMethod(method), Redirect(url));
            if (uploadHandler != null)
            {
                message.Content = new ByteArrayContent(uploadHandler.data);
                if (uploadHandler.contentType != null) message.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(uploadHandler.contentType);
            }
            foreach (var h in headers)
            {
                if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase) && message.Content != null) message.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(h.Value);
                else message.Headers.TryAddWithoutValidation(h.Key, h.Value);
            }
            Task.Run(async () =>
            {
                try
                {
                    using var response = await client.SendAsync(message);
                    var body = await response.Content.ReadAsByteArrayAsync();
                    if (downloadHandler != null) downloadHandler.data = body;
                    if (!response.IsSuccessStatusCode) error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
                }
                catch (Exception e)
                {
                    error = e is HttpRequestException ? "Cannot connect to destination host" : e.Message;
                }
                operation.Finish();
            }).Wait();
            return operation;
        }

        static string Redirect(string url)
        {
            var baseUrl = Environment.GetEnvironmentVariable("WEB_REQUEST_BASE_URL");
            if (string.IsNullOrEmpty(baseUrl)) return url;
            var target = new Uri(baseUrl);
            return new UriBuilder(url) { Scheme = target.Scheme, Host = target.Host, Port = target.Port }.Uri.ToString();
        }
    }
}
