// Stand-in for UnityEngine.Networking (UnityWebRequest and its handlers) and UnityEngine.WWW / WWWForm:
// real HTTP through System.Net.Http, run in the background; a coroutine yielding the request waits until it is done.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError }

        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        Task task;
        public string url { get; set; }
        public string method { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public CertificateHandler certificateHandler { get; set; }
        public int timeout { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public Result result { get; private set; }
        public bool isDone => task != null && task.IsCompleted;
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;

        public UnityWebRequest(string url) { this.url = url; method = "GET"; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var r = new UnityWebRequest(uri, "POST") { downloadHandler = new DownloadHandlerBuffer() };
            r.uploadHandler = new UploadHandlerRaw(formData.data) { contentType = formData.headers["Content-Type"] };
            return r;
        }

        public void SetRequestHeader(string name, string value) => headers[name] = value;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // Sending again here only returns a new operation for the same running request; Unity
            // throws when a request that has already been sent is sent again.
            if (task == null)
            {
                result = Result.InProgress;
                task = Task.Run(Run);
                lock (pending) pending.Add(task);
                task.ContinueWith(t => { lock (pending) pending.Remove(t); }, TaskContinuationOptions.ExecuteSynchronously);
            }
            return new UnityWebRequestAsyncOperation(this);
        }
        public AsyncOperation Send() => SendWebRequest();

        /// <summary>The requests sent and not yet answered or failed.</summary>
        internal static Task[] Pending() { lock (pending) return pending.ToArray(); }
        static readonly List<Task> pending = new List<Task>();

        async Task Run()
        {
            var handler = new HttpClientHandler();
            if (certificateHandler != null)
                handler.ServerCertificateCustomValidationCallback = (m, cert, chain, errs) => certificateHandler.ValidateCertificate(cert.GetRawCertData());
            using var client = new HttpClient(handler);
            if (timeout > 0) client.Timeout = TimeSpan.FromSeconds(timeout);
            try
            {
                var msg = new HttpRequestMessage(new HttpMethod(method ?? "GET"), url);
                string contentType = null;
                foreach (var h in headers)
                    if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = h.Value;
                    else msg.Headers.TryAddWithoutValidation(h.Key, h.Value);
                if (uploadHandler?.data != null)
                {
                    msg.Content = new ByteArrayContent(uploadHandler.data);
                    msg.Content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? uploadHandler.contentType ?? "application/octet-stream");
                }
                using var resp = await client.SendAsync(msg);
                var body = await resp.Content.ReadAsByteArrayAsync();
                responseCode = (long)resp.StatusCode;
                downloadHandler?.Receive(body);
                if (responseCode >= 400) { result = Result.ProtocolError; error = "HTTP/1.1 " + responseCode + " " + resp.ReasonPhrase; }
                else result = Result.Success;
            }
            catch (Exception e)
            {
                result = Result.ConnectionError;
                error = (e as HttpRequestException)?.InnerException?.Message ?? e.Message;
            }
        }

        /// <summary>
        /// Nothing is released here, so the request and its handlers stay usable after Dispose;
        /// Unity's Dispose releases the request and, by default, its upload and download handlers.
        /// </summary>
        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; }
        internal UnityWebRequestAsyncOperation(UnityWebRequest r) { webRequest = r; }
        public override bool isDone => webRequest.isDone;
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerTexture() };
    }

    public class DownloadHandler
    {
        // A request that received nothing (a failed one) answers no bytes and an empty text, as Unity's buffer does.
        public byte[] data { get; private set; } = new byte[0];
        /// <summary>
        /// The text is always decoded as UTF-8 here; Unity uses the charset named in the response's
        /// Content-Type when there is one.
        /// </summary>
        public string text => Encoding.UTF8.GetString(data);
        internal virtual void Receive(byte[] body) => data = body;
    }
    public sealed class DownloadHandlerBuffer : DownloadHandler { }
    // Art is not decoded: the texture is a blank placeholder that keeps the downloaded bytes.
    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        public DownloadHandlerTexture() { }
        public DownloadHandlerTexture(bool readable) { }
        public Texture2D texture { get; } = new Texture2D(2, 2);
        internal override void Receive(byte[] body) { base.Receive(body); texture.LoadImage(body); }
    }

    public class UploadHandler
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
    }
    public sealed class UploadHandlerRaw : UploadHandler { public UploadHandlerRaw(byte[] data) { this.data = data; } }

    public class CertificateHandler
    {
        protected internal virtual bool ValidateCertificate(byte[] certificateData) => false;
    }
}

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<(string name, byte[] value, string file, string mime)> fields = new List<(string, byte[], string, string)>();
        readonly string boundary = "----UnityBoundary" + Guid.NewGuid().ToString("N");
        bool binary;
        public void AddField(string fieldName, string value) => fields.Add((fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, null));
        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            binary = true;
            fields.Add((fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
        }
        public Dictionary<string, string> headers => new Dictionary<string, string>
            { ["Content-Type"] = binary ? "multipart/form-data; boundary=\"" + boundary + "\"" : "application/x-www-form-urlencoded" };
        public byte[] data
        {
            get
            {
                if (!binary)
                    return Encoding.UTF8.GetBytes(string.Join("&", fields.ConvertAll(f => WWW.EscapeURL(f.name) + "=" + WWW.EscapeURL(Encoding.UTF8.GetString(f.value)))));
                var ms = new MemoryStream();
                void W(string s) { var b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
                foreach (var f in fields)
                {
                    W("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.name + "\"" + (f.file != null ? "; filename=\"" + f.file + "\"\r\nContent-Type: " + f.mime : "") + "\r\n\r\n");
                    ms.Write(f.value, 0, f.value.Length);
                    W("\r\n");
                }
                W("--" + boundary + "--\r\n");
                return ms.ToArray();
            }
        }
    }

    public class WWW : CustomYieldInstruction
    {
        readonly UnityWebRequest request;
        readonly byte[] fileBytes;
        readonly string fileError;
        public WWW(string url) : this(url, (WWWForm)null) { }
        public WWW(string url, WWWForm form)
        {
            var path = url.StartsWith("file://") ? url.Substring(7) : url;
            if (!url.Contains("://") || url.StartsWith("file://"))
            {
                if (File.Exists(path)) fileBytes = File.ReadAllBytes(path); else fileError = "Couldn't open file " + path;
                return;
            }
            request = form == null ? UnityWebRequest.Get(url) : UnityWebRequest.Post(url, form);
            request.SendWebRequest();
        }
        public bool isDone => request == null || request.isDone;
        public override bool keepWaiting => !isDone;
        /// <summary>
        /// Progress here only jumps from 0 to 1 when the request ends; Unity reports the fraction
        /// uploaded so far.
        /// </summary>
        public float uploadProgress => isDone ? 1f : 0f;
        public string error => request == null ? fileError : !request.isDone ? null : request.error;
        public byte[] bytes => request == null ? fileBytes ?? new byte[0] : request.downloadHandler?.data ?? new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);
        // Art is not decoded: the texture keeps its size and takes the downloaded bytes.
        public void LoadImageIntoTexture(Texture2D tex) => tex.LoadImage(bytes);
        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);
        public static string UnEscapeURL(string s) => WebUtility.UrlDecode(s);
    }
}
