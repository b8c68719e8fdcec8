// Stand-in for the Unity engine: the application, time, screen, input, player preferences kept
// in a file, resources read from the player's Resources folder, the log, web requests and the
// Android bridge (which exists only on a device and is never reached on this desktop player).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        OSXWebPlayer = 3,
        WindowsWebPlayer = 5,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public enum ThreadPriority
    {
        Low = 0,
        BelowNormal = 1,
        Normal = 2,
        High = 4
    }

    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public enum iPhoneGeneration
    {
        iPhone3G = 1,
        iPhone3GS = 2,
        iPodTouch1Gen = 3,
        iPodTouch2Gen = 4,
        iPodTouch3Gen = 5,
        iPad1Gen = 6,
        iPodTouch4Gen = 9
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message)
        {
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        internal static LogCallback logCallback;

        /// <summary>A desktop player: the code's device-only paths are not taken.</summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static int targetFrameRate { get; set; } = -1;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;
        public static string absoluteURL { get { return ""; } }

        /// <summary>The player's data folder, beside its program.</summary>
        public static string dataPath
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Data"); }
        }

        /// <summary>UNITY_PERSISTENT_DATA_PATH when set, else a folder in the user's local data.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Program");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void RegisterLogCallback(LogCallback handler)
        {
            logCallback = handler;
        }

        public static void OpenURL(string url)
        {
            Console.Error.WriteLine("OpenURL: " + url);
        }

        public static void Quit()
        {
            Engine.QuitRequested = true;
        }
    }

    public static class QualitySettings
    {
        private static int level = 2;

        public static int GetQualityLevel() { return level; }
        public static void SetQualityLevel(int index) { level = index; }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    public static class Screen
    {
        public static int width { get { return 1024; } }
        public static int height { get { return 768; } }
        public static float dpi { get { return 160f; } }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "Desktop"; } }
        public static string deviceUniqueIdentifier { get { return Environment.MachineName; } }
        public static string graphicsDeviceName { get { return "None"; } }
        public static int graphicsMemorySize { get { return 0; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static string processorType { get { return System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString(); } }
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20); } }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>The keyboard and one finger are the player's input. The finger is the touch screen's
    /// one touch, and moves the mouse as the engine reports a touch to mouse code: the mouse is
    /// where the finger is, its button 0 held while the finger is down.</summary>
    public static class Input
    {
        public static Touch[] touches { get { return Engine.touch.HasValue ? new[] { Engine.touch.Value } : new Touch[0]; } }
        public static int touchCount { get { return Engine.touch.HasValue ? 1 : 0; } }

        public static Vector3 mousePosition
        {
            get { return Engine.pointer; }
        }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }

        public static bool GetMouseButton(int button) { return button == 0 && Engine.touch.HasValue && Engine.touch.Value.phase != TouchPhase.Ended; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && Engine.touch.HasValue && Engine.touch.Value.phase == TouchPhase.Began; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && Engine.touch.HasValue && Engine.touch.Value.phase == TouchPhase.Ended; }
        public static float GetAxis(string axisName) { return 0f; }

        public static bool GetKeyUp(KeyCode key)
        {
            return Engine.keysUp.Contains(key);
        }
    }

    /// <summary>Kept as JSON in PlayerPrefs.json under the persistent data path.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, JsonElement> values;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        private static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, JsonElement>();
                return values;
            }
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }
        public static void SetInt(string key, int value) { Values[key] = JsonSerializer.SerializeToElement(value); }
        public static void SetFloat(string key, float value) { Values[key] = JsonSerializer.SerializeToElement(value); }
        public static void SetString(string key, string value) { Values[key] = JsonSerializer.SerializeToElement(value); }

        public static int GetInt(string key, int defaultValue = 0)
        {
            JsonElement e;
            return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number ? (int)e.GetDouble() : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            JsonElement e;
            return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number ? (float)e.GetDouble() : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            JsonElement e;
            return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
        }

        public static void Save()
        {
            if (values != null) File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
        }
    }

    public class TextAsset : Object
    {
        internal byte[] data;

        public byte[] bytes { get { return data; } }
        public string text { get { return Encoding.UTF8.GetString(data); } }
    }

    /// <summary>Resources are the files under the Resources folder beside the player's program;
    /// a file is a TextAsset named by its file name without the extension.</summary>
    public static class Resources
    {
        private static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            foreach (string file in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
            {
                Object asset = Read(file);
                if (systemTypeInstance.IsInstanceOfType(asset)) return asset;
            }
            return null;
        }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            List<Object> found = new List<Object>();
            string dir = Path.Combine(Root, path);
            if (Directory.Exists(dir))
            {
                string[] files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
                Array.Sort(files, StringComparer.Ordinal);
                foreach (string file in files)
                {
                    Object asset = Read(file);
                    if (systemTypeInstance.IsInstanceOfType(asset)) found.Add(asset);
                }
            }
            return found.ToArray();
        }

        private static Object Read(string file)
        {
            return new TextAsset { name = Path.GetFileNameWithoutExtension(file), data = File.ReadAllBytes(file) };
        }
    }

    /// <summary>Writes to standard error and hands each entry to the registered log callback.</summary>
    public static class Debug
    {
        public static void Log(object message) { Write(message, "", LogType.Log); }
        public static void LogWarning(object message) { Write(message, "", LogType.Warning); }
        public static void LogError(object message) { Write(message, "", LogType.Error); }
        public static void LogException(Exception exception) { Write(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception); }

        private static void Write(object message, string stackTrace, LogType type)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.Error.WriteLine(type == LogType.Log ? text : type + ": " + text);
            if (stackTrace.Length > 0) Console.Error.WriteLine(stackTrace);
            Application.LogCallback callback = Application.logCallback;
            if (callback != null) callback(text, stackTrace, type);
        }
    }

    /// <summary>An asset bundle; the art it would hold is not here, so its main asset is a blank
    /// placeholder object named after the bundle.</summary>
    public sealed class AssetBundle : Object
    {
        public Object mainAsset { get; internal set; }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects && mainAsset) Engine.DestroyNow(mainAsset);
            mainAsset = null;
        }
    }

    /// <summary>A web request: file:// URLs are read from disk and http(s) ones sent with
    /// HttpClient, in the background; a coroutine that yields it waits until it is done.</summary>
    public sealed class WWW : IDisposable
    {
        private static readonly HttpClient client = new HttpClient();
        private readonly Task task;
        private byte[] data;
        private string errorText;
        private AssetBundle bundle;

        public WWW(string url) : this(url, null, null)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            responseHeaders = new Dictionary<string, string>();
            task = Task.Run(() => Fetch(postData, headers));
        }

        public string url { get; private set; }
        public Dictionary<string, string> responseHeaders { get; private set; }
        public ThreadPriority threadPriority { get; set; }
        public bool isDone { get { return task.IsCompleted; } }
        public float progress { get { return isDone ? 1f : 0f; } }
        public int size { get { return isDone && data != null ? data.Length : 0; } }
        public int bytesDownloaded { get { return size; } }
        public string error { get { return isDone ? errorText : null; } }
        public byte[] bytes { get { return isDone ? data : null; } }
        public string text { get { return isDone && data != null ? Encoding.UTF8.GetString(data) : ""; } }

        public Texture2D texture
        {
            get
            {
                Texture2D t = new Texture2D(2, 2);
                if (bytes != null) t.LoadImage(bytes);
                return t;
            }
        }

        public AssetBundle assetBundle
        {
            get
            {
                // A bundle whose text is "UnityEngine.Material" holds a material, one whose first
                // line is "UnityEngine.TextAsset" holds the text of its other lines; any other
                // text describes the prefab it holds (GameObject.Asset).
                string name = Path.GetFileNameWithoutExtension(new Uri(url).AbsolutePath);
                string textAsset = typeof(TextAsset).FullName + "\n";
                if (bundle == null && isDone && errorText == null)
                    bundle = new AssetBundle { name = name, mainAsset = text.Trim() == typeof(Material).FullName ? new Material(null) { name = name } : text.StartsWith(textAsset) ? new TextAsset { name = name, data = Encoding.UTF8.GetBytes(text.Substring(textAsset.Length)) } : GameObject.Asset(name, text) };
                return bundle;
            }
        }

        private async Task Fetch(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                Uri uri = new Uri(url);
                if (uri.IsFile)
                {
                    data = File.ReadAllBytes(uri.LocalPath);
                    return;
                }
                HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri);
                if (postData != null) request.Content = new ByteArrayContent(postData);
                if (headers != null)
                    foreach (KeyValuePair<string, string> h in headers)
                        if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                            request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                using (HttpResponseMessage response = await client.SendAsync(request))
                {
                    data = await response.Content.ReadAsByteArrayAsync();
                    foreach (var h in response.Headers) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    foreach (var h in response.Content.Headers) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    if (!response.IsSuccessStatusCode) errorText = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                errorText = e.Message;
            }
        }

        public void Dispose()
        {
        }
    }

    /// <summary>The Android bridge exists only on a device; here each call reports that.</summary>
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
            throw new UnityException("Android Java objects exist only on an Android device: " + className);
        }

        public void Call(string methodName, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) { return default(T); }
        public T Get<T>(string fieldName) { return default(T); }
        public void Set<T>(string fieldName, T val) { }
        public IntPtr GetRawClass() { return IntPtr.Zero; }
        public IntPtr GetRawObject() { return IntPtr.Zero; }
        public void CallStatic(string methodName, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
        public T GetStatic<T>(string fieldName) { return default(T); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }

    public struct jvalue
    {
    }

    public static class AndroidJNI
    {
        public static int AttachCurrentThread() { throw Missing(); }
        public static IntPtr NewGlobalRef(IntPtr obj) { throw Missing(); }
        public static IntPtr GetMethodID(IntPtr clazz, string name, string sig) { throw Missing(); }
        public static void CallVoidMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { throw Missing(); }

        internal static Exception Missing()
        {
            return new UnityException("JNI exists only on an Android device");
        }
    }

    public static class AndroidJNIHelper
    {
        public static jvalue[] CreateJNIArgArray(object[] args) { throw AndroidJNI.Missing(); }
    }
}
