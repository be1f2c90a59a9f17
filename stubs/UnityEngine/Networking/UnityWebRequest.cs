// Stand-in for UnityEngine.Networking.UnityWebRequest (the old Send/isError API): it sends nothing over the
// network. A request is answered with the file named after the URL's path in the folder $GAME_SERVER_DIR (a reply
// that a run or a test writes); without such a file it fails as a phone offline does. The operation that Send
// returns is already done, so a coroutine yielding on it resumes at the next frame.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; } = "";
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        /// <summary>Stand-in only: the requests sent in this run (URL, body), oldest first.</summary>
        public static readonly List<KeyValuePair<string, string>> SentRequests = new List<KeyValuePair<string, string>>();

        readonly Dictionary<string, string> m_headers = new Dictionary<string, string>();
        readonly string m_body;

        public string url { get; private set; }
        public DownloadHandler downloadHandler { get; private set; } = new DownloadHandler();
        public bool isNetworkError { get; private set; }
        public bool isError { get { return isNetworkError; } }
        public string error { get; private set; }

        UnityWebRequest(string url, string body)
        {
            this.url = url;
            m_body = body;
        }

        public string method { get; set; }

        public static UnityWebRequest Post(string uri, string postData) { return new UnityWebRequest(uri, postData); }

        /// <summary>The body goes as it is, in UTF-8.</summary>
        public static UnityWebRequest Put(string uri, string bodyData) { return new UnityWebRequest(uri, bodyData) { method = "PUT" }; }

        public void SetRequestHeader(string name, string value) { m_headers[name] = value; }

        public UnityWebRequestAsyncOperation Send()
        {
            lock (SentRequests) SentRequests.Add(new KeyValuePair<string, string>(url, m_body));
            string reply = ReplyFile();
            if (reply != null && File.Exists(reply))
                downloadHandler.text = File.ReadAllText(reply);
            else
            {
                isNetworkError = true;
                error = "Cannot resolve destination host";
            }
            UnityWebRequestAsyncOperation operation = new UnityWebRequestAsyncOperation { webRequest = this };
            operation.isDone = true;
            return operation;
        }

        /// <summary>The reply's path: the URL's path under $GAME_SERVER_DIR, or null when there is no such folder.</summary>
        string ReplyFile()
        {
            string dir = Environment.GetEnvironmentVariable("GAME_SERVER_DIR");
            Uri uri;
            if (string.IsNullOrEmpty(dir) || !Uri.TryCreate(url, UriKind.Absolute, out uri)) return null;
            string root = Path.GetFullPath(dir);
            string path = Path.GetFullPath(Path.Combine(root, Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/')));
            return path.StartsWith(root.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar) ? path : null;
        }

        public void Dispose() { }
    }
}
