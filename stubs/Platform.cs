// Stand-in for UnityEngine's platform services: Application, PlayerPrefs (a file), Caching, Resources (holds
// nothing), AssetBundle, WWW (file:// and HttpClient) and AsyncOperation.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public enum RuntimePlatform
    {
        WindowsPlayer,
        OSXPlayer,
        LinuxPlayer
    }

    public static class Application
    {
        /// <summary>
        /// Read-only in Unity, where it reports the device's connection; here it is a fixed value
        /// the host may set.
        /// </summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>
        /// Likewise read-only in Unity; here LinuxPlayer unless the host sets it.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

        // The folder named by QUANOLIO_DATA, else quanolio-data in the temp folder.
        public static string persistentDataPath => Directory.CreateDirectory(Environment.GetEnvironmentVariable("QUANOLIO_DATA") is string path
            && path != "" ? path : Path.Combine(Path.GetTempPath(), "quanolio-data")).FullName;

        /// <summary>
        /// Opens nothing, unlike Unity, which hands the URL to the system browser; here it is only
        /// reported.
        /// </summary>
        public static void OpenURL(string url) => Engine.Report("open " + url);
    }

    // Kept as key=value lines in PlayerPrefs.txt under persistentDataPath, written on every change.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        static Dictionary<string, string> Values => values ??= File.Exists(FilePath)
            ? File.ReadAllLines(FilePath).Select(line => line.Split('=', 2)).ToDictionary(p => p[0], p => Regex.Unescape(p[1]))
            : new Dictionary<string, string>();

        /// <summary>
        /// Ints are kept as text, so a number saved with SetString reads back through GetInt too,
        /// unlike Unity, which keeps the types apart.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0) => int.TryParse(GetString(key, null), out int v) ? v : defaultValue;

        public static void SetInt(string key, int value) => SetString(key, value.ToString(CultureInfo.InvariantCulture));

        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out string s) ? s : defaultValue;

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            Save();
        }

        public static void Save() => File.WriteAllLines(FilePath, Values.Select(p => p.Key + "=" + Regex.Escape(p.Value)));

        internal static void Reload() => values = null;
    }

    public static class Caching
    {
        /// <summary>
        /// Clears nothing and gives true; Unity deletes cached bundles and gives false while the
        /// cache is in use.
        /// </summary>
        public static bool ClearCache() => true;
    }

    public static class Resources
    {
        // The app's built-in assets are not here: a load finds nothing.
        public static T Load<T>(string path) where T : Object => null;

        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Done();
            return op;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; private set; }

        /// <summary>
        /// A handler added after Done is never called here, while Unity calls such a late handler
        /// at once.
        /// </summary>
        public event Action<AsyncOperation> completed;

        internal void Done()
        {
            isDone = true;
            completed?.Invoke(this);
        }

        // Done in the next frame.
        internal static T Later<T>(T op) where T : AsyncOperation
        {
            Engine.NextFrame(op.Done);
            return op;
        }
    }

    // Engine asset bundles cannot be read here: loading any file gives null (as the engine does for a file
    // that is not a bundle), so no AssetBundle is ever made and the requests end, one frame later, with null.
    public class AssetBundle : Object
    {
        public static AssetBundle LoadFromFile(string path) => null;

        public static AssetBundleCreateRequest LoadFromFileAsync(string path) => AsyncOperation.Later(new AssetBundleCreateRequest());

        public T LoadAsset<T>(string name) where T : Object => null;

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object => AsyncOperation.Later(new AssetBundleRequest());

        public void Unload(bool unloadAllLoadedObjects) => destroyed = true;
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle => null;
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset => null;
    }

    // file:// is read (or, with a body, written) at once; http(s) goes through HttpClient as real work that
    // the frame loop waits for between frames.
    public class WWW : IDisposable
    {
        static readonly HttpClient http = new HttpClient();
        readonly string url;
        Task<byte[]> task;
        string failure;
        byte[] data = Array.Empty<byte>();

        public WWW(string url) : this(url, null)
        {
        }

        public WWW(string url, byte[] postData)
        {
            this.url = url;
            if (url.StartsWith("file://"))
            {
                string path = Uri.UnescapeDataString(url.Substring(7));
                if (postData != null)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.WriteAllBytes(path, postData);
                }
                else if (File.Exists(path))
                {
                    data = File.ReadAllBytes(path);
                }
                else
                {
                    failure = "Couldn't open file " + path;
                }
            }
            else
            {
                task = Fetch(url, postData);
                Engine.AddPending(task);
            }
        }

        public bool isDone
        {
            get
            {
                if (task != null && task.IsCompleted)
                {
                    if (task.IsCompletedSuccessfully)
                    {
                        data = task.Result;
                    }
                    else
                    {
                        failure = task.Exception?.InnerException.Message ?? "canceled";
                    }
                    task = null;
                }
                return task == null;
            }
        }

        public void Dispose() => data = Array.Empty<byte>();

        public string error => isDone ? failure : null;
        public byte[] bytes => isDone ? data : Array.Empty<byte>();
        public string text => Encoding.UTF8.GetString(bytes);

        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2);
                t.LoadImage(bytes);
                return t;
            }
        }

        // Named after the file, without its extension.
        public AudioClip GetAudioClip()
        {
            return error == null ? AudioClip.FromWav(Path.GetFileNameWithoutExtension(Uri.UnescapeDataString(url.Split('?')[0])), bytes) : null;
        }

        static async Task<byte[]> Fetch(string url, byte[] body)
        {
            HttpResponseMessage response = body == null
                ? await http.GetAsync(url).ConfigureAwait(false)
                : await http.PostAsync(url, new ByteArrayContent(body)).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
        }
    }
}
