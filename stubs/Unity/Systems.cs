// Stand-in for the Unity engine (UnityEngine): Time, Input, Screen, Application, PlayerPrefs, Resources, Debug, GUI.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public enum KeyCode { None, Escape, Menu }

    public static class Input
    {
        static readonly bool[] held = new bool[3], down = new bool[3], up = new bool[3];
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; set; }

        /// <summary>The host presses the pointer at a screen point (pixels, origin bottom left).</summary>
        public static void Press(Vector3 position, int button = 0) { mousePosition = position; held[button] = true; down[button] = true; }
        public static void Release(int button = 0) { held[button] = false; up[button] = true; }
        public static void PressKey(KeyCode key) { keys.Add(key); keysDown.Add(key); }
        public static void ReleaseKey(KeyCode key) { keys.Remove(key); }
        internal static void EndFrame() { Array.Clear(down, 0, 3); Array.Clear(up, 0, 3); keysDown.Clear(); }
        internal static void Reset() { Array.Clear(held, 0, 3); EndFrame(); keys.Clear(); }

        public static bool GetMouseButtonDown(int button) { return down[button]; }
        public static bool GetMouseButtonUp(int button) { return up[button]; }
        public static bool GetMouseButton(int button) { return held[button]; }
        public static bool GetKey(KeyCode key) { return keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class Screen
    {
        public static int width = 640;
        public static int height = 960;
        public static float dpi = 326;
        public static int sleepTimeout;
    }

    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, OSXWebPlayer, OSXDashboardPlayer, WindowsWebPlayer, IPhonePlayer = 8, Android = 11 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum DeviceType { Unknown, Handheld }

    public static class Application
    {
        /// <summary>
        /// Always Android in this stub, unlike Unity, which reports the platform the player is
        /// actually running on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static string loadedLevelName { get; internal set; } = string.Empty;
        public static int loadedLevel { get; internal set; } = -1;
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static void LoadLevel(string name) { Runtime.LoadLevel(name); }
        /// <summary>
        /// Loads the level at once through Runtime.LoadLevel and returns nothing, unlike Unity,
        /// whose LoadLevelAsync returns an AsyncOperation and finishes loading on later frames.
        /// </summary>
        public static void LoadLevelAsync(string name) { Runtime.LoadLevel(name); }
        /// <summary>
        /// Only prints the URL, unlike Unity, which opens it in the browser.
        /// </summary>
        public static void OpenURL(string url) { Runtime.Print("[browser] " + url); }
    }

    public static class SystemInfo
    {
        public static string operatingSystem { get { return "Android OS 4.4.2 / API-19"; } }
        public static string processorType { get { return "ARMv7"; } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static int systemMemorySize { get { return 2048; } }
        public static int graphicsMemorySize { get { return 256; } }
        public static string graphicsDeviceName { get { return "stand-in"; } }
        public static string graphicsDeviceVendor { get { return "stand-in"; } }
        public static string graphicsDeviceVersion { get { return "OpenGL ES 2.0"; } }
        public static int graphicsShaderLevel { get { return 30; } }
        public static int graphicsPixelFillrate { get { return -1; } }
        public static bool supportsShadows { get { return false; } }
        public static bool supportsRenderTextures { get { return true; } }
        public static bool supportsImageEffects { get { return false; } }
        public static int supportedRenderTargetCount { get { return 1; } }
        public static string deviceName { get { return "stand-in"; } }
        public static string deviceModel { get { return "stand-in"; } }
        public static bool supportsAccelerometer { get { return false; } }
        public static bool supportsGyroscope { get { return false; } }
        public static bool supportsLocationService { get { return false; } }
        public static bool supportsVibration { get { return true; } }
        public static DeviceType deviceType { get { return DeviceType.Handheld; } }
    }

    public static class Profiler
    {
        public static uint usedHeapSize { get { return (uint)GC.GetTotalMemory(false); } }
    }

    /// <summary>Kept in a JSON file between runs (UNITY_PLAYERPREFS names the file).</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> data;
        public static string FilePath = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".shogi-client", "playerprefs.json");

        static Dictionary<string, object> Data
        {
            get
            {
                if (data == null)
                    data = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) : new Dictionary<string, object>();
                return data;
            }
        }
        /// <summary>Reads the file again (another path, or a new run).</summary>
        public static void Reload() { data = null; }
        public static int GetInt(string key, int def = 0) { return Data.TryGetValue(key, out object v) && (v is long || v is int) ? Convert.ToInt32(v) : def; }
        public static string GetString(string key, string def = "") { return Data.TryGetValue(key, out object v) && v is string s ? s : def; }
        /// <summary>
        /// Every setter and DeleteKey rewrites the whole file at once, unlike Unity, which keeps
        /// changes in memory until Save or quit.
        /// </summary>
        public static void SetInt(string key, int value) { Data[key] = (long)value; Save(); }
        public static void SetString(string key, string value) { Data[key] = value; Save(); }
        public static void DeleteKey(string key) { Data.Remove(key); Save(); }
        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Data, Formatting.Indented));
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static Object Load(string path) { return Load(path, null); }
        public static Object Load(string path, Type type)
        {
            string key = path + "|" + type;
            if (cache.TryGetValue(key, out Object o) && o != null) return o;
            string file = Directory.Exists(Runtime.ResourcesRoot)
                ? Directory.GetFiles(Runtime.ResourcesRoot, "*", SearchOption.AllDirectories)
                    .FirstOrDefault(f => Path.ChangeExtension(Path.GetRelativePath(Runtime.ResourcesRoot, f), null).Replace('\\', '/') == path)
                : null;
            if (file != null && (type == null || type == typeof(TextAsset)))
                o = new TextAsset { name = Path.GetFileNameWithoutExtension(file), text = File.ReadAllText(file) };
            else if (Runtime.Placeholder != null)
                o = Runtime.Placeholder(path, type);
            else if (type != null && typeof(Object).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject))
                o = (Object)Activator.CreateInstance(type, true);
            if (o != null && string.IsNullOrEmpty(o.name)) o.name = path.Substring(path.LastIndexOf('/') + 1);
            if (o != null) cache[key] = o;
            return o;
        }
        /// <summary>
        /// Does nothing here, unlike Unity, which unloads assets no longer referenced and returns
        /// an AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets() { }
    }

    public static class Debug
    {
        public static void Log(object message) { Runtime.Print("[log] " + message); }
        /// <summary>
        /// The context is ignored, unlike Unity, which links the message to that object in the
        /// editor.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Runtime.Print("[warning] " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Runtime.Print("[error] " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception e) { Runtime.Print("[exception] " + e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n').FirstOrDefault()?.Trim()); }
        /// <summary>
        /// DrawLine, DrawRay and Break do nothing here, unlike Unity, where the lines show in the
        /// Scene view and Break pauses the editor.
        /// </summary>
        public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
        public static void DrawRay(Vector3 a, Vector3 dir, Color c) { }
        public static void Break() { }
    }

    public static class Physics
    {
        /// <summary>No physics here: a ray hits nothing.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit) { hit = new RaycastHit(); return false; }
    }

    /// <summary>Immediate mode GUI: a button is pressed when the pointer goes down inside its rectangle; labels are kept for the host to show.</summary>
    public static class GUI
    {
        internal static readonly List<string> labels = new List<string>();
        public static IReadOnlyList<string> Labels { get { return labels.ToList(); } }
        static readonly Stack<Vector2> origins = new Stack<Vector2>();
        internal static void BeginFrame() { labels.Clear(); origins.Clear(); }
        internal static Vector2 Origin { get { return origins.Count == 0 ? Vector2.zero : origins.Peek(); } }
        internal static void PushArea(Rect r) { origins.Push(new Vector2(r.x, r.y)); }
        internal static void PopArea() { if (origins.Count > 0) origins.Pop(); }

        /// <summary>
        /// Reports the press on the frame the pointer goes down, unlike Unity, whose GUI.Button
        /// reports a click when the pointer is released over it.
        /// </summary>
        public static bool Button(Rect r, string text)
        {
            labels.Add("[" + text + "] " + r);
            if (!Input.GetMouseButtonDown(0)) return false;
            var p = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
            return new Rect(r.x + Origin.x, r.y + Origin.y, r.width, r.height).Contains(p);
        }
    }

    public static class GUILayout
    {
        public static void BeginArea(Rect r) { GUI.PushArea(r); }
        public static void EndArea() { GUI.PopArea(); }
        public static void BeginVertical() { }
        public static void EndVertical() { }
        public static void Label(string text) { GUI.labels.Add(text); }
    }
}
