// Stand-in for Unity's UnityEngine.Networking: UnityWebRequest and WWWForm, doing real HTTP through
// HttpClient in the background; the request's operation is done when the answer is in.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
    }

    public class UnityWebRequest
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError }

        /// <summary>
        /// Every request times out after ten seconds and then reports ConnectionError, unlike
        /// Unity, where a request has no timeout unless one is set.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly HttpRequestMessage request;
        public Result result { get; private set; }

        UnityWebRequest(HttpMethod method, string url, HttpContent content)
        {
            request = new HttpRequestMessage(method, url) { Content = content };
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(HttpMethod.Get, uri, null);
        public static UnityWebRequest Post(string uri, WWWForm form) => new UnityWebRequest(HttpMethod.Post, uri, new FormUrlEncodedContent(form.fields));

        public AsyncOperation SendWebRequest()
        {
            AsyncOperation op = new AsyncOperation();
            Task.Run(async () =>
            {
                try
                {
                    HttpResponseMessage response = await client.SendAsync(request);
                    result = response.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
                }
                catch (Exception)
                {
                    result = Result.ConnectionError;
                }
                op.isDone = true;
            });
            return op;
        }
    }
}
