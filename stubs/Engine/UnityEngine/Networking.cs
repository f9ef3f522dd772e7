// Stand-in for UnityEngine.Networking: requests made for real with HttpClient; when ENGINE_WEB_BASE is set
// every request goes to that base address, keeping path and query.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UploadHandler
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; } = new byte[0];
        public string text => Encoding.UTF8.GetString(data);
    }

    public sealed class UnityWebRequest
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        public string url { get; set; }
        public string method { get; set; }
        public UploadHandler uploadHandler { get; set; }
        /// <summary>
        /// Every request starts with a download handler here, unlike Unity, where the plain
        /// constructor and Delete attach none and leave downloadHandler null.
        /// </summary>
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isDone { get; private set; }

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET");
        public static UnityWebRequest Delete(string uri) => new UnityWebRequest(uri, "DELETE");
        /// <summary>
        /// postData is ignored and no upload handler is set, so the POST goes out with no body;
        /// Unity's Post sends postData as a form-encoded body.
        /// </summary>
        public static UnityWebRequest Post(string uri, string postData) => new UnityWebRequest(uri, "POST");
        public static UnityWebRequest Put(string uri, byte[] bodyData) =>
            new UnityWebRequest(uri, "PUT") { uploadHandler = new UploadHandlerRaw(bodyData) };

        public void SetRequestHeader(string name, string value) => headers[name] = value;

        /// <summary>The address the request really goes to.</summary>
        public static string Target(string address)
        {
            var webBase = Environment.GetEnvironmentVariable("ENGINE_WEB_BASE");
            if (string.IsNullOrEmpty(webBase)) return address;
            var u = new Uri(address);
            return webBase.TrimEnd('/') + u.PathAndQuery;
        }

        /// <summary>Makes the request now and returns a finished operation.</summary>
        public AsyncOperation Send()
        {
            var op = new AsyncOperation();
            try
            {
                var message = new HttpRequestMessage(new HttpMethod(method), Target(url));
                if (uploadHandler != null)
                {
                    message.Content = new ByteArrayContent(uploadHandler.data ?? new byte[0]);
                    if (uploadHandler.contentType != null) message.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
                }
                foreach (var h in headers) message.Headers.TryAddWithoutValidation(h.Key, h.Value);
                using var response = client.Send(message);
                responseCode = (long)response.StatusCode;
                downloadHandler.data = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                if (responseCode >= 400) error = $"HTTP/1.1 {responseCode} {response.ReasonPhrase}";
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is UriFormatException)
            {
                responseCode = 0;
                isNetworkError = true;
                error = "Cannot connect to destination host";
            }
            isDone = true;
            op.Finish();
            return op;
        }

    }
}
