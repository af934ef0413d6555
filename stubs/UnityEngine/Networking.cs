// Stand-in for the Unity engine's web requests (UnityEngine.Networking.UnityWebRequest with its
// upload / download handlers, UnityEngine.WWW, UnityEngine.WWWForm): real HTTP requests through
// System.Net.Http, file:// urls read from disk. Each request in flight is pending work of
// EngineHost, so the frame waits for it before resuming coroutines.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    /// <summary>One HTTP exchange (or file read) running off the frame loop.</summary>
    internal sealed class HttpTransfer
    {
        private static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseCookies = false, UseProxy = false })
        {
            Timeout = Timeout.InfiniteTimeSpan
        };

        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        private readonly Task task;

        public long responseCode;
        public byte[] body;
        public string error;
        public bool networkError;

        public bool IsCompleted { get { return task.IsCompleted; } }

        private HttpTransfer(Task task)
        {
            this.task = task;
        }

        private HttpTransfer(string url, string method, byte[] payload, Dictionary<string, string> headers, int timeoutSeconds)
        {
            if (timeoutSeconds > 0) cancel.CancelAfter(TimeSpan.FromSeconds(timeoutSeconds));
            task = Task.Run(() => Exchange(url, method, payload, headers));
        }

        /// <summary>Starts the request and makes the frame loop wait for it.</summary>
        public static HttpTransfer Start(string url, string method, byte[] payload, Dictionary<string, string> headers, int timeoutSeconds)
        {
            HttpTransfer transfer;
            if (url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                transfer = new HttpTransfer(Task.CompletedTask);
                transfer.ReadFile(url);
            }
            else
            {
                transfer = new HttpTransfer(url, method, payload, new Dictionary<string, string>(headers), timeoutSeconds);
                lock (EngineHost.PendingWork) EngineHost.PendingWork.Add(() => transfer.IsCompleted);
            }
            return transfer;
        }

        public void Cancel()
        {
            cancel.Cancel();
        }

        private void ReadFile(string url)
        {
            string path = url.Substring("file://".Length);
            while (path.StartsWith("//")) path = path.Substring(1);
            if (path.Length > 2 && path[0] == '/' && path[2] == ':') path = path.Substring(1);
            try
            {
                body = File.ReadAllBytes(path);
                responseCode = 200;
            }
            catch (Exception)
            {
                networkError = true;
                error = "Cannot open file " + path;
            }
        }

        private async Task Exchange(string url, string method, byte[] payload, Dictionary<string, string> headers)
        {
            try
            {
                using (HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), url))
                {
                    if (payload != null)
                    {
                        request.Content = new ByteArrayContent(payload);
                        request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/octet-stream");
                    }
                    foreach (KeyValuePair<string, string> header in headers)
                    {
                        if (header.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                        {
                            if (request.Content == null) request.Content = new ByteArrayContent(new byte[0]);
                            request.Content.Headers.Remove(header.Key);
                            request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                        }
                        else
                        {
                            request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                        }
                    }
                    using (HttpResponseMessage response = await client.SendAsync(request, cancel.Token))
                    {
                        body = await response.Content.ReadAsByteArrayAsync(cancel.Token);
                        responseCode = (long)response.StatusCode;
                        if (responseCode >= 400)
                        {
                            error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                body = null;
                responseCode = 0;
                networkError = true;
                error = Describe(e);
            }
        }

        private static string Describe(Exception e)
        {
            if (e is OperationCanceledException) return "Request timeout";
            for (Exception inner = e; inner != null; inner = inner.InnerException)
            {
                SocketException socket = inner as SocketException;
                if (socket == null) continue;
                if (socket.SocketErrorCode == SocketError.HostNotFound || socket.SocketErrorCode == SocketError.NoData
                    || socket.SocketErrorCode == SocketError.TryAgain)
                {
                    return "Cannot resolve destination host";
                }
                return "Cannot connect to destination host";
            }
            if (e is HttpRequestException) return "Cannot connect to destination host";
            return e.Message;
        }
    }

    public class DownloadHandler
    {
        internal byte[] received;

        public string text { get { return received == null ? null : Encoding.UTF8.GetString(received); } }
    }

    public class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public class UploadHandler
    {
        internal byte[] payload;
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            payload = data;
        }
    }

    public class UnityWebRequest : IDisposable
    {
        private readonly string url;
        private readonly string method;
        private readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        private DownloadHandler download;
        private HttpTransfer transfer;
        private bool finished;
        private long code;
        private string failure;
        private bool networkFailure;

        public UploadHandler uploadHandler;

        /// <summary>Seconds before the request gives up; 0 waits for ever.</summary>
        public int timeout;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public static UnityWebRequest Get(string uri)
        {
            UnityWebRequest request = new UnityWebRequest(uri, "GET");
            request.downloadHandler = new DownloadHandlerBuffer();
            return request;
        }

        /// <summary>Posts postData URL-encoded as a form body.</summary>
        public static UnityWebRequest Post(string uri, string postData)
        {
            UnityWebRequest request = new UnityWebRequest(uri, "POST");
            request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(Uri.EscapeDataString(postData ?? "")));
            request.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
            request.downloadHandler = new DownloadHandlerBuffer();
            return request;
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            UnityWebRequest request = new UnityWebRequest(uri, "POST");
            request.uploadHandler = new UploadHandlerRaw(formData.data);
            foreach (KeyValuePair<string, string> header in formData.headers) request.SetRequestHeader(header.Key, header.Value);
            request.downloadHandler = new DownloadHandlerBuffer();
            return request;
        }

        public DownloadHandler downloadHandler
        {
            get { Finish(); return download; }
            set { download = value; }
        }

        public void SetRequestHeader(string name, string value)
        {
            // Any name is kept and a later value replaces an earlier one; Unity throws for an
            // empty name and once the request has been sent. Here a change made after Send is
            // stored but not sent, since Start copies the headers.
            headers[name] = value;
        }

        /// <summary>Starts the request; the answer is done when the request is.</summary>
        public AsyncOperation Send()
        {
            // A second Send reuses the running transfer and returns a fresh operation, where Unity
            // throws because the request was already sent.
            if (transfer == null)
            {
                transfer = HttpTransfer.Start(url, method, uploadHandler == null ? null : uploadHandler.payload, headers, timeout);
            }
            AsyncOperation operation = new AsyncOperation();
            operation.doneWhen = Finish;
            return operation;
        }

        /// <summary>The request failed to reach the server or to get its answer.</summary>
        public bool isError { get { Finish(); return networkFailure; } }

        public string error { get { Finish(); return failure; } }

        public long responseCode { get { Finish(); return code; } }

        public void Dispose()
        {
            if (transfer != null && !transfer.IsCompleted) transfer.Cancel();
        }

        /// <summary>Whether the request is done; takes the transfer's outcome on the frame's thread once it has finished.</summary>
        private bool Finish()
        {
            if (finished) return true;
            if (transfer == null || !transfer.IsCompleted) return false;
            finished = true;
            code = transfer.responseCode;
            failure = transfer.error;
            networkFailure = transfer.networkError;
            if (download != null) download.received = transfer.body;
            return true;
        }
    }
}

namespace UnityEngine
{
    using UnityEngine.Networking;

    /// <summary>A form posted as application/x-www-form-urlencoded.</summary>
    public class WWWForm
    {
        private readonly StringBuilder encoded = new StringBuilder();

        public void AddField(string fieldName, string value)
        {
            if (encoded.Length > 0) encoded.Append('&');
            encoded.Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value ?? ""));
        }

        public byte[] data { get { return Encoding.UTF8.GetBytes(encoded.ToString()); } }

        public Dictionary<string, string> headers
        {
            get
            {
                Dictionary<string, string> result = new Dictionary<string, string>();
                result["Content-Type"] = "application/x-www-form-urlencoded";
                return result;
            }
        }
    }

    /// <summary>A GET of url, started at once; yield it to wait for it.</summary>
    public class WWW : CustomYieldInstruction
    {
        private readonly HttpTransfer transfer;

        public WWW(string url)
        {
            transfer = HttpTransfer.Start(url, "GET", null, new Dictionary<string, string>(), 0);
        }

        public override bool keepWaiting { get { return !transfer.IsCompleted; } }

        /// <summary>Null when the request succeeded.</summary>
        public string error { get { return transfer.IsCompleted ? transfer.error : null; } }

        /// <summary>The downloaded bytes (a failed request's body, or none); null until done.</summary>
        public byte[] bytes { get { return transfer.IsCompleted ? transfer.body ?? new byte[0] : null; } }

        /// <summary>The downloaded image; null when nothing was downloaded.</summary>
        public Texture2D texture
        {
            get
            {
                byte[] b = bytes;
                if (b == null) return null;
                Texture2D result = new Texture2D(2, 2);
                result.LoadImage(b);
                return result;
            }
        }
    }
}
