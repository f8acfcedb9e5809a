// Stand-in for PlayerPrefs, Resources, TextAsset and WWW.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> s_dValues = new Dictionary<string, object>();
        static string s_strFile;

        /// <summary>Keeps the values in the given file from now on, reading what it holds (the start does this).</summary>
        public static void UseFile(string path)
        {
            s_strFile = path;
            s_dValues.Clear();
            if (!File.Exists(path)) return;
            foreach (JsonProperty p in JsonDocument.Parse(File.ReadAllText(path)).RootElement.EnumerateObject())
                s_dValues[p.Name] = p.Value.ValueKind == JsonValueKind.String ? (object)p.Value.GetString() : (object)p.Value.GetInt32();
        }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { object v; return s_dValues.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
        public static string GetString(string key) { return GetString(key, string.Empty); }
        public static string GetString(string key, string defaultValue) { object v; return s_dValues.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? string.Empty); }
        public static void DeleteKey(string key) { s_dValues.Remove(key); Save(); }
        public static void DeleteAll() { s_dValues.Clear(); Save(); }
        public static void Save()
        {
            if (s_strFile != null) File.WriteAllText(s_strFile, JsonSerializer.Serialize(s_dValues));
        }
        /// <summary>
        /// Each Set writes the whole file at once, while Unity keeps changes in memory until Save
        /// or quit.
        /// </summary>
        static void Set(string key, object value) { s_dValues[key] = value; Save(); }
    }

    public class TextAsset : Object
    {
        readonly string m_strText;
        public TextAsset(string text) { m_strText = text; }
        public string text { get { return m_strText; } }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> s_dLoaded = new Dictionary<string, Object>();
        const string TableFolder = "Csv";

        static string Folder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        /// <summary>"Csv/name": the table beside the program; any other path: a blank prefab named after its last part.</summary>
        public static Object Load(string path)
        {
            Object o;
            if (s_dLoaded.TryGetValue(path, out o) && o) return o;
            string file = Path.Combine(Folder, path + ".csv");
            if (path.StartsWith(TableFolder + "/"))
                o = File.Exists(file) ? new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) } : null;
            else
            {
                // Any path outside Csv gives a blank GameObject, so a missing prefab never yields
                // null as it does in Unity's Resources.Load.
                GameObject prefab = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
                prefab.m_isAsset = true;
                prefab.m_isBlank = true;
                StandIn.Player.RemoveRoot(prefab);
                o = prefab;
            }
            if (o != null) s_dLoaded[path] = o;
            return o;
        }
        /// <summary>A table, a prefab or its component, or for any other asset type a blank placeholder of that type.</summary>
        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) == typeof(GameObject) || typeof(T) == typeof(TextAsset) || typeof(T) == typeof(Object)) return Load(path) as T;
            if (typeof(Component).IsAssignableFrom(typeof(T)))
            {
                GameObject go = Load(path) as GameObject;
                return go != null ? (T)(Object)go.GetComponent(typeof(T)) : null;
            }
            Object o;
            string key = typeof(T).Name + ":" + path;
            if (!s_dLoaded.TryGetValue(key, out o))
            {
                // Likewise any other asset type gets a new placeholder where Unity would give null
                // for a missing asset.
                o = (Object)Activator.CreateInstance(typeof(T), true);
                o.name = path.Substring(path.LastIndexOf('/') + 1);
                s_dLoaded[key] = o;
            }
            return (T)o;
        }
        public static Object[] LoadAll(string path)
        {
            List<Object> list = new List<Object>();
            string dir = Path.Combine(Folder, path);
            if (Directory.Exists(dir))
                foreach (string f in Directory.GetFiles(dir, "*.csv"))
                    list.Add(Load(path + "/" + Path.GetFileNameWithoutExtension(f)));
            return list.ToArray();
        }
        /// <summary>
        /// Empty body: nothing is unloaded, unlike Unity, which frees unused assets and returns an
        /// AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets() { }
        internal static void Reset() { s_dLoaded.Clear(); }
    }

    /// <summary>An HTTP request sent when it is made; isDone holds from the next frame on.</summary>
    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient s_pClient = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly int m_iFrame;

        public string text { get; private set; }
        public byte[] bytes { get; private set; }
        public string error { get; private set; }
        /// <summary>The answer's headers: as in Unity, "STATUS" holds the status line ("HTTP/1.1 200 OK"); empty when nothing answered.</summary>
        public Dictionary<string, string> responseHeaders { get; private set; } = new Dictionary<string, string>();
        public bool isDone { get { return Time.frameCount > m_iFrame; } }
        public override bool keepWaiting { get { return !isDone; } }

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            m_iFrame = Time.frameCount;
            try
            {
                HttpRequestMessage req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (postData != null)
                {
                    req.Content = new ByteArrayContent(postData);
                    // Post bodies are sent as application/json, while Unity's WWW defaults to
                    // application/x-www-form-urlencoded.
                    req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/json");
                }
                if (headers != null)
                    foreach (KeyValuePair<string, string> h in headers)
                        if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null)
                        {
                            req.Content.Headers.Remove(h.Key);
                            req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                // The request blocks the calling frame until the answer arrives, whereas Unity's
                // WWW downloads in the background.
                HttpResponseMessage res = s_pClient.Send(req);
                responseHeaders["STATUS"] = "HTTP/" + res.Version + " " + (int)res.StatusCode + " " + res.ReasonPhrase;
                bytes = res.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                text = Encoding.UTF8.GetString(bytes);
                if (!res.IsSuccessStatusCode) error = (int)res.StatusCode + " " + res.ReasonPhrase;
            }
            catch (Exception e)
            {
                text = string.Empty;
                bytes = new byte[0];
                error = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
        }

        public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
    }
}
