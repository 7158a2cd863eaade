// Stand-in for the Unity engine's resource loading (Resources, TextAsset), used by the
// framework's asset reader. Resources are plain files under a folder: UNITY_RESOURCES_PATH, or
// Resources/ beside the program.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public partial class TextAsset : Object
    {
        public byte[] bytes { get; internal set; }
        public string text => Encoding.UTF8.GetString(bytes);
    }

    public static partial class Resources
    {
        public static string RootPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH");
                return string.IsNullOrEmpty(p) ? Path.Combine(Application.dataPath, "Resources") : p;
            }
        }

        /// <summary>
        /// The file at path under the resources folder, given without its extension as in Unity
        /// (a name with its extension is found too); null when there is none.
        /// </summary>
        public static Object Load(string path)
        {
            Object prefab = LoadPrefab(path);
            if (prefab != null) return prefab;
            string full = Path.Combine(RootPath, path);
            string found = null;
            if (File.Exists(full))
            {
                found = full;
            }
            else
            {
                string dir = Path.GetDirectoryName(full);
                if (Directory.Exists(dir))
                {
                    foreach (string f in Directory.GetFiles(dir, Path.GetFileName(full) + ".*"))
                    {
                        if (Path.GetFileNameWithoutExtension(f) == Path.GetFileName(full)) { found = f; break; }
                    }
                }
            }
            if (found == null) return null;
            return new TextAsset { name = Path.GetFileNameWithoutExtension(found), bytes = File.ReadAllBytes(found) };
        }

        public static void UnloadAsset(Object assetToUnload)
        {
        }
    }
}

namespace UnityEngine
{
    /// <summary>
    /// A web request that runs in the background: a GET, or a POST when data or a form is given.
    /// A file:// address or a plain path reads the file. A coroutine may yield it to wait for it.
    /// </summary>
    public partial class WWW : CustomYield, IDisposable
    {
        static readonly System.Net.Http.HttpClient client = new System.Net.Http.HttpClient();
        readonly System.Threading.CancellationTokenSource cancel = new System.Threading.CancellationTokenSource();
        readonly System.Threading.Tasks.Task task;
        byte[] result;
        string failure;

        public WWW(string url) : this(url, (byte[])null) { }

        public WWW(string url, WWWForm form) : this(url, form.data) { }

        public WWW(string url, byte[] postData)
        {
            this.url = url;
            task = System.Threading.Tasks.Task.Run(async () =>
            {
                try
                {
                    if (url.StartsWith("file://") || !url.Contains("://"))
                    {
                        result = File.ReadAllBytes(url.StartsWith("file://") ? new Uri(url).LocalPath : url);
                        return;
                    }
                    System.Net.Http.HttpResponseMessage res;
                    if (postData == null)
                    {
                        res = await client.GetAsync(url, cancel.Token);
                    }
                    else
                    {
                        var content = new System.Net.Http.ByteArrayContent(postData);
                        content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");
                        res = await client.PostAsync(url, content, cancel.Token);
                    }
                    result = await res.Content.ReadAsByteArrayAsync();
                    if (!res.IsSuccessStatusCode) failure = (int)res.StatusCode + " " + res.ReasonPhrase;
                }
                catch (Exception e)
                {
                    failure = e.Message;
                }
            });
        }

        public string url { get; }
        public bool isDone => task.IsCompleted;
        /// <summary>Null while running and on success; the reason on failure.</summary>
        public string error => isDone ? failure : null;
        public byte[] bytes => isDone && result != null ? result : new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);
        public override bool keepWaiting => !isDone;

        public void Dispose()
        {
            cancel.Cancel();
        }
    }

    /// <summary>Form fields sent as application/x-www-form-urlencoded.</summary>
    public partial class WWWForm
    {
        readonly StringBuilder body = new StringBuilder();

        public void AddField(string fieldName, string value)
        {
            if (body.Length > 0) body.Append('&');
            body.Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value ?? ""));
        }

        public byte[] data => Encoding.UTF8.GetBytes(body.ToString());
    }
}

