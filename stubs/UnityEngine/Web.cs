// Stand-in for the Unity engine: WWWForm, WWW, UnityWebRequest (real HTTP POSTs), PlayerPrefs, JsonUtility.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { m_fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(CultureInfo.InvariantCulture)); }
    }

    internal sealed class HttpResult
    {
        static readonly HttpClient s_client = new HttpClient(new HttpClientHandler { UseProxy = false });
        public string text = "", error;
        public long code;

        public static Task<HttpResult> Post(string url, WWWForm form)
        {
            return Task.Run(async () =>
            {
                try
                {
                    using (var resp = await s_client.PostAsync(url, new FormUrlEncodedContent(form.m_fields)))
                    {
                        var r = new HttpResult { text = await resp.Content.ReadAsStringAsync(), code = (long)resp.StatusCode };
                        if (r.code >= 400) r.error = "HTTP/1.1 " + r.code + " " + resp.ReasonPhrase;
                        return r;
                    }
                }
                catch (Exception e) { return new HttpResult { error = e.InnerException?.Message ?? e.Message }; }
            });
        }
    }

    public class WWW : CustomYieldInstruction
    {
        readonly Task<HttpResult> m_task;
        public WWW(string url, WWWForm form) { this.url = url; m_task = HttpResult.Post(url, form); }
        public string url { get; }
        public bool isDone { get { return m_task.IsCompleted; } }
        public string text { get { return isDone ? m_task.Result.text : ""; } }
        public string error { get { return isDone ? m_task.Result.error : null; } }
        public override bool keepWaiting { get { return !isDone; } }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal Task<HttpResult> m_task;
        public string text { get { return m_task != null && m_task.IsCompleted ? m_task.Result.text : null; } }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
        public override bool isDone { get { return webRequest.isDone; } }
    }

    public class UnityWebRequest : IDisposable
    {
        WWWForm m_form;
        Task<HttpResult> m_task;

        public static UnityWebRequest Post(string uri, WWWForm formData) { return new UnityWebRequest { url = uri, m_form = formData }; }
        public string url { get; set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public bool isDone { get { return m_task != null && m_task.IsCompleted; } }
        public string error { get { return isDone ? m_task.Result.error : null; } }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            m_task = downloadHandler.m_task = HttpResult.Post(url, m_form ?? new WWWForm());
            return new UnityWebRequestAsyncOperation { webRequest = this };
        }
        /// <summary>
        /// Releases nothing, whereas Unity frees the request's native resources.
        /// </summary>
        public void Dispose() { }
    }
}

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in memory for the process, whereas Unity's PlayerPrefs persist on disk
        /// between runs.
        /// </summary>
        static readonly Dictionary<string, object> s_values = new Dictionary<string, object>();
        public static string GetString(string key, string defaultValue = "") { return s_values.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
        public static void SetString(string key, string value) { s_values[key] = value ?? ""; }
        public static int GetInt(string key, int defaultValue = 0) { return s_values.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
        public static void SetInt(string key, int value) { s_values[key] = value; }
        public static bool HasKey(string key) { return s_values.ContainsKey(key); }
        public static void DeleteKey(string key) { s_values.Remove(key); }
        public static void DeleteAll() { s_values.Clear(); }
        /// <summary>
        /// Does nothing, whereas Unity writes the values to disk.
        /// </summary>
        public static void Save() { }
    }

    public static class JsonUtility
    {
        // Unity's rule: serialisable fields only (public or [SerializeField]), no properties.
        sealed class FieldResolver : DefaultContractResolver
        {
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                var list = new List<JsonProperty>();
                for (var k = type; k != null; k = k.BaseType)
                    foreach (var f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (EngineHost.Serialised(f))
                        {
                            var p = CreateProperty(f, memberSerialization);
                            p.Readable = p.Writable = true;
                            list.Add(p);
                        }
                return list;
            }
        }

        static readonly JsonSerializerSettings s_settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldResolver(),
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        };

        public static string ToJson(object obj) { return obj == null ? "" : JsonConvert.SerializeObject(obj, s_settings); }
        public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json, s_settings); }
    }
}
