// Stand-in for the Unity engine: Time, Input, Screen, Application, PlayerPrefs (kept in a file), Debug,
// Camera, SceneManager and the inspector attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        internal static double timeD, unscaledTimeD, fixedTimeD;
        internal static bool inFixedStep;
        static float frameDelta;
        public const float FrameLength = 1f / 60f;
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static int frameCount { get; private set; }
        /// <summary>
        /// Returns the frame time even inside FixedUpdate, where Unity's Time.time gives the
        /// fixed-step time instead.
        /// </summary>
        public static float time { get { return (float)timeD; } }
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDelta * timeScale; } }
        public static float unscaledDeltaTime { get { return frameDelta; } }

        internal static void BeginFrame()
        {
            frameCount++;
            // Every frame lasts exactly FrameLength (1/60 s) of simulated time, whereas Unity
            // measures the real time that passed between frames.
            frameDelta = FrameLength;
            unscaledTimeD += FrameLength;
            timeD += FrameLength * timeScale;
        }

        internal static void Reset()
        {
            timeD = unscaledTimeD = fixedTimeD = 0;
            frameDelta = 0f; frameCount = 0; timeScale = 1f; fixedDeltaTime = 0.02f; inFixedStep = false;
        }
    }

    public static class Input
    {
        static bool down, held;
        static readonly HashSet<string> keys = new HashSet<string>();
        public static Vector3 mousePosition { get; private set; }
        public static Vector3 acceleration;
        /// <summary>
        /// Only button 0 is simulated, so any other button index always reads false, unlike Unity,
        /// which also reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
        public static bool GetMouseButton(int button) { return button == 0 && held; }
        public static bool GetKeyDown(string name) { return keys.Contains(name.ToLowerInvariant()); }

        internal static void Press(Vector3 at) { mousePosition = at; down = held = true; }
        internal static void Hold() { down = false; }
        internal static void Release() { held = false; }
        internal static void PressKey(string name) { keys.Add(name.ToLowerInvariant()); }
        internal static void EndFrame() { down = false; keys.Clear(); }
        internal static void Reset() { down = held = false; keys.Clear(); mousePosition = Vector3.zero; acceleration = new Vector3(0f, -1f, 0f); }
    }

    public static class Screen
    {
        public static int width { get; private set; }
        public static int height { get; private set; }
        /// <summary>
        /// The full-screen flag is ignored here.
        /// </summary>
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; }
        internal static void Reset() { width = 1080; height = 1920; }
    }

    public enum SystemLanguage { English, Korean }

    public static class Application
    {
        internal static bool quitRequested;
        public static int targetFrameRate = -1;
        public static SystemLanguage systemLanguage
        {
            get
            {
                // Only English or Korean comes back, chosen from the LANG environment variable,
                // whereas Unity reports the operating system's language from its full list.
                string lang = Environment.GetEnvironmentVariable("LANG") ?? "";
                return lang.StartsWith("ko", StringComparison.OrdinalIgnoreCase) ? SystemLanguage.Korean : SystemLanguage.English;
            }
        }
        public static void Quit() { quitRequested = true; }
        public static void OpenURL(string url) { Engine.Out.WriteLine("open URL: " + url); }
        internal static void Reset() { quitRequested = false; targetFrameRate = -1; }
    }

    public static class PlayerPrefs
    {
        static readonly SortedDictionary<string, string> values = new SortedDictionary<string, string>(StringComparer.Ordinal);
        static string path;

        /// <summary>The file that keeps the prefs between runs; null keeps them in memory only. Setting it reads the file.</summary>
        public static string FilePath
        {
            get { return path; }
            set
            {
                path = value;
                values.Clear();
                if (path == null || !File.Exists(path)) return;
                foreach (string line in File.ReadAllLines(path))
                {
                    int tab = line.IndexOf('\t');
                    if (tab > 0) values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
                }
            }
        }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
        static string Unescape(string s)
        {
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Each Set rewrites the whole file at once when FilePath is set, whereas Unity keeps
        /// changes in memory until Save is called or the application quits.
        /// </summary>
        static void Set(string key, string value) { values[key] = value; Save(); }
        public static void SetInt(string key, int value) { Set(key, "i" + value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, "f" + value.ToString("R", CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, "s" + value); }
        public static int GetInt(string key, int defaultValue)
        {
            return values.TryGetValue(key, out string v) && v[0] == 'i' ? int.Parse(v.Substring(1), CultureInfo.InvariantCulture) : defaultValue;
        }
        public static float GetFloat(string key, float defaultValue)
        {
            return values.TryGetValue(key, out string v) && v[0] == 'f' ? float.Parse(v.Substring(1), CultureInfo.InvariantCulture) : defaultValue;
        }
        public static string GetString(string key, string defaultValue)
        {
            return values.TryGetValue(key, out string v) && v[0] == 's' ? v.Substring(1) : defaultValue;
        }
        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void Save()
        {
            if (path == null) return;
            File.WriteAllLines(path, values.Select(kv => Escape(kv.Key) + "\t" + Escape(kv.Value)));
        }
        internal static void Reset() { path = null; values.Clear(); }
    }

    public interface ILogger { bool logEnabled { get; set; } }
    class Logger : ILogger { public bool logEnabled { get; set; } = true; }

    public static class Debug
    {
        public static ILogger unityLogger { get; } = new Logger();
        static void Write(string kind, object message) { if (unityLogger.logEnabled) Console.Error.WriteLine(kind + message); }
        public static void Log(object message) { Write("", message); }
        public static void LogError(object message) { Write("error: ", message); }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public static Camera main
        {
            get { return Engine.SceneObjects().Where(g => g.tag == "MainCamera" && g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled); }
        }
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            // The camera is always treated as orthographic and unrotated, covering the whole
            // screen; Unity would also apply rotation, perspective projection and the viewport
            // rect.
            float unit = orthographicSize * 2f / Screen.height;
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * unit, c.y + (p.y - Screen.height / 2f) * unit, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            float unit = orthographicSize * 2f / Screen.height;
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / unit + Screen.width / 2f, (p.y - c.y) / unit + Screen.height / 2f, p.z - c.z);
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TextAreaAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { public string fileName, menuName; public int order; }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
        public string name { get { return Engine.SceneName(buildIndex); } }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene { buildIndex = Engine.ActiveScene }; }
        public static void LoadScene(int sceneBuildIndex) { Engine.LoadScene(sceneBuildIndex); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return Engine.LoadSceneAsync(sceneBuildIndex); }
    }
}
