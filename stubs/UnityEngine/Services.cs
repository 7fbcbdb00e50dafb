// Stand-in for the Unity 4 engine (UnityEngine.dll): time, input, physics raycasts, saved preferences,
// resources, scene loading, screen, GUI, logging, coroutine yield types, WWW (a real HTTP GET) and the
// Android bridge (not on Android here: calls are logged). Plain C# written from the game scripts' use.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

namespace UnityEngine
{
    public static class Time
    {
        internal static float now, delta;
        public static float time => now;
        public static float deltaTime => delta;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1;
    }

    public enum TouchPhase { Began, Ended }
    public enum KeyCode { Space, J, M, N, T, LeftAlt, RightAlt, Menu }

    public struct Touch
    {
        internal Vector2 pos;
        internal TouchPhase touchPhase;
        public Vector2 position => pos;
        public TouchPhase phase => touchPhase;
    }

    public static class Input
    {
        internal static Vector3 mouse;
        internal static bool[] held = new bool[3], pressed = new bool[3];
        internal static HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static HashSet<string> keysDown = new HashSet<string>();
        internal static Touch[] touchList = new Touch[0];
        public static Vector3 mousePosition => mouse;
        public static bool GetMouseButton(int button) => held[button];
        public static bool GetMouseButtonDown(int button) => pressed[button];
        public static bool GetKey(KeyCode key) => keys.Contains(key);
        public static bool GetKeyDown(string name) => keysDown.Contains(name);
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key.ToString().ToLower());   // the key's name, as PressKey takes it
        public static Touch[] touches => touchList;
        public static int touchCount => touchList.Length;
        /// <summary>
        /// Always this fixed vector in the stub, whereas Unity reports the device's current
        /// accelerometer reading.
        /// </summary>
        public static Vector3 acceleration => new Vector3(0, 0, -1);
    }

    public static class Physics
    {
        /// <summary>
        /// Unlike Unity, which tests each collider's real shape and fills in the hit point, normal
        /// and distance, this stub tests only the world-space box around each collider's
        /// transformed unit cube, and sets only the collider of the box with the smallest entry
        /// distance t0.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            float best = float.MaxValue;
            foreach (Collider c in Host.Live().Where(c => c is Collider))
            {
                Vector3 lo = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), hi = lo * -1;
                for (int i = 0; i < 8; i++)
                {
                    var p = c.transform.TransformPoint(new Vector3((i & 1) - .5f, (i >> 1 & 1) - .5f, (i >> 2 & 1) - .5f));
                    lo = new Vector3(Math.Min(lo.x, p.x), Math.Min(lo.y, p.y), Math.Min(lo.z, p.z));
                    hi = new Vector3(Math.Max(hi.x, p.x), Math.Max(hi.y, p.y), Math.Max(hi.z, p.z));
                }
                float t0 = 0, t1 = float.MaxValue;
                if (!Slab(ray.origin.x, ray.direction.x, lo.x, hi.x, ref t0, ref t1) || !Slab(ray.origin.y, ray.direction.y, lo.y, hi.y, ref t0, ref t1)
                    || !Slab(ray.origin.z, ray.direction.z, lo.z, hi.z, ref t0, ref t1) || t0 >= best) continue;
                best = t0;
                hitInfo.collider = c;
            }
            return hitInfo.collider != null;
        }

        static bool Slab(float o, float d, float lo, float hi, ref float t0, ref float t1)
        {
            if (Math.Abs(d) < 1e-6f) return o >= lo - 1e-4f && o <= hi + 1e-4f;
            float a = (lo - o) / d, b = (hi - o) / d;
            t0 = Math.Max(t0, Math.Min(a, b));
            t1 = Math.Min(t1, Math.Max(a, b));
            return t0 <= t1 + 1e-4f;
        }
    }

    /// <summary>
    /// Values live only in this in-memory dictionary and are never written to disk, unlike Unity's
    /// PlayerPrefs, which keep them between runs.
    /// </summary>
    public static class PlayerPrefs
    {
        internal static Dictionary<string, object> values = new Dictionary<string, object>();
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        public static float GetFloat(string key, float defaultValue) => values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static void SetFloat(string key, float value) => values[key] = value;
        public static string GetString(string key) => values.TryGetValue(key, out var v) && v is string s ? s : "";
        public static void SetString(string key, string value) => values[key] = value;
        public static void DeleteAll() => values.Clear();
    }

    public class YieldInstruction { }
    public class AsyncOperation : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal System.Collections.IEnumerator routine;
        internal bool done;
        internal object waitOn;
        internal float resumeAt;
        internal int frame;
    }

    public static class Resources
    {
        // Text files shipped under a Resources folder, embedded in the assemblies as "Resources/<path>.<ext>".
        public static Object Load(string path)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (asm.IsDynamic) continue;
                foreach (var res in asm.GetManifestResourceNames())
                {
                    if (!res.StartsWith("Resources/") || System.IO.Path.ChangeExtension(res, null) != "Resources/" + path) continue;
                    using var reader = new System.IO.StreamReader(asm.GetManifestResourceStream(res));
                    return new TextAsset { name = path, content = reader.ReadToEnd() };
                }
            }
            return null;
        }
        /// <summary>
        /// Unloads nothing in this stub; it only returns a new operation.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }

    public static class Application
    {
        internal static bool webPlayer;
        internal static string url = "";
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isWebPlayer => webPlayer;
        public static string absoluteURL => url;
        public static int targetFrameRate { get; set; }
        public static void LoadLevel(string name) => Host.Load(name, false);
        public static void LoadLevelAdditive(string name) => Host.Load(name, true);
        /// <summary>
        /// Opens nothing, unlike Unity: the address is only recorded and logged.
        /// </summary>
        public static void OpenURL(string url) { Host.openedURLs.Add(url); Debug.Log("OpenURL " + url); }
        public static void Quit() { Host.quit = true; Debug.Log("Application.Quit"); }
    }

    public static class Screen
    {
        internal static int w = 1024, h = 768;
        public static int width => w;
        public static int height => h;
    }

    public static class GUI
    {
        public static Color color { get; set; } = new Color(1, 1, 1, 1);
        /// <summary>
        /// Empty in this stub, so nothing is drawn, unlike Unity's GUI.DrawTexture.
        /// </summary>
        public static void DrawTexture(Rect position, Texture image) { }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            var line = message?.ToString() ?? "Null";
            Host.log.Add(line);
            Console.WriteLine(line);
        }
    }

    public sealed class WWW
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
        readonly System.Threading.Tasks.Task<string> request;
        public WWW(string url)
        {
            request = client.GetStringAsync(url);
        }
        // Frames here take no real time: a frame that waits on a request lasts until it is answered.
        internal bool isDone
        {
            get { try { request.Wait(TimeSpan.FromSeconds(10)); } catch (AggregateException) { } return request.IsCompleted; }
        }
        public string text => request.IsCompletedSuccessfully ? request.Result : "";
        public string error => request.IsFaulted ? request.Exception.GetBaseException().Message : request.IsCanceled ? "timed out" : null;
    }

    public class AndroidJavaClass
    {
        readonly string className;
        public AndroidJavaClass(string className) { this.className = className; Debug.Log("AndroidJavaClass " + className + " (not on Android)"); }
        public void Call(string methodName, params object[] args) => Debug.Log("AndroidJavaClass " + className + "." + methodName + "(" + string.Join(",", args) + ") ignored");
    }
}
