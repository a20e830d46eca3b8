// Stand-in for the Unity engine API (UnityEngine): math types, Time, Screen, Application, Debug, Resources, audio, input, GUI, scenes, WWW, Android calls, attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

namespace UnityEngine
{
    [Serializable]
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 zero { get { return new Vector2(0, 0); } }
        public static Vector2 one { get { return new Vector2(1, 1); } }

        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static Vector2 operator -(Vector2 a) { return new Vector2(-a.x, -a.y); }
        public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
        public static Vector2 operator *(float d, Vector2 a) { return new Vector2(a.x * d, a.y * d); }
        public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
        public static Vector2 Lerp(Vector2 a, Vector2 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }

        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2})", x, y); }
    }

    [Serializable]
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public Vector3(float x, float y) : this(x, y, 0) { }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
        public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }

        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z); }
    }

    /// <summary>Stand-in: keeps Euler angles only (no quaternion math).</summary>
    public struct Quaternion
    {
        public Vector3 eulerAngles;

        public static Quaternion Euler(float x, float y, float z) { return new Quaternion { eulerAngles = new Vector3(x, y, z) }; }
        public static Quaternion Euler(Vector3 euler) { return new Quaternion { eulerAngles = euler }; }
    }

    [Serializable]
    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) : this(r, g, b, 1f) { }

        public static Color white { get { return new Color(1, 1, 1, 1); } }
        public static Color clear { get { return new Color(0, 0, 0, 0); } }

        public static Color operator +(Color x, Color y) { return new Color(x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a); }
        public static Color operator -(Color x, Color y) { return new Color(x.r - y.r, x.g - y.g, x.b - y.b, x.a - y.a); }
        public static Color operator *(Color x, Color y) { return new Color(x.r * y.r, x.g * y.g, x.b * y.b, x.a * y.a); }
        public static Color operator *(Color x, float d) { return new Color(x.r * d, x.g * d, x.b * d, x.a * d); }
        public static Color Lerp(Color x, Color y, float t) { t = Mathf.Clamp01(t); return x + (y - x) * t; }

        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
    }

    [Serializable]
    public struct Rect
    {
        public Rect(float x, float y, float width, float height) : this()
        {
            this.x = x; this.y = y; this.width = width; this.height = height;
        }

        public float x { get; set; }
        public float y { get; set; }
        public float width { get; set; }
        public float height { get; set; }
        public Vector2 min { get { return new Vector2(x, y); } }
        public Vector2 max { get { return new Vector2(x + width, y + height); } }
        public Vector2 size { get { return new Vector2(width, height); } }
    }

    public static class Mathf
    {
        public static int Min(int a, int b) { return Math.Min(a, b); }
        public static float Min(float a, float b) { return Math.Min(a, b); }
        public static int Max(int a, int b) { return Math.Max(a, b); }
        public static float Max(float a, float b) { return Math.Max(a, b); }
        public static int Abs(int v) { return Math.Abs(v); }
        public static float Abs(float v) { return Math.Abs(v); }
        public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
        public static int FloorToInt(float f) { return (int)Math.Floor(f); }
        public static float Clamp(float v, float min, float max) { return v < min ? min : v > max ? max : v; }
        public static int Clamp(int v, int min, int max) { return v < min ? min : v > max ? max : v; }
        public static float Clamp01(float v) { return Clamp(v, 0f, 1f); }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
        public static float LerpUnclamped(float a, float b, float t) { return a + (b - a) * t; }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get { return (float)EngineHost.now; } }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1080 by 1920 unless host code changes them. Unity reports the real display
        /// size.
        /// </summary>
        public static int width { get; internal set; } = 1080;
        public static int height { get; internal set; } = 1920;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    /// <summary>
    /// Only these two platforms exist here, out of Unity's much longer list.
    /// </summary>
    public enum RuntimePlatform { Android, IPhonePlayer }

    public static class Application
    {
        /// <summary>Set by the host (EngineHost.Platform).</summary>
        public static RuntimePlatform platform { get { return EngineHost.Platform; } }
        /// <summary>Recorded for the host (EngineHost.QuitRequested).</summary>
        public static void Quit() { EngineHost.QuitRequested = true; }
        /// <summary>Recorded for the host (EngineHost.OpenedUrls).</summary>
        public static void OpenURL(string url) { EngineHost.OpenedUrls.Add(url); }
        /// <summary>Set by the host (EngineHost.PersistentDataPath).</summary>
        public static string persistentDataPath { get { return EngineHost.PersistentDataPath; } }
    }

    /// <summary>Lines go to stderr, never to stdout.</summary>
    public static class Debug
    {
        public static void Log(object message) { EngineHost.Log("LOG " + message); }
        public static void LogWarning(object message) { EngineHost.Log("WARNING " + message); }
        public static void LogError(object message) { EngineHost.Log("ERROR " + message); }

        public static void LogException(Exception exception)
        {
            EngineHost.Exceptions.Add(exception);
            EngineHost.Log("EXCEPTION " + exception);
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
    }

    public class TextAsset : Object
    {
        private readonly byte[] _bytes;

        public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text)) { }
        internal TextAsset(byte[] bytes) { _bytes = bytes; }

        public byte[] bytes { get { return _bytes; } }

        public string text
        {
            get
            {
                bool bom = _bytes.Length >= 3 && _bytes[0] == 0xEF && _bytes[1] == 0xBB && _bytes[2] == 0xBF;
                return bom ? Encoding.UTF8.GetString(_bytes, 3, _bytes.Length - 3) : Encoding.UTF8.GetString(_bytes);
            }
        }
    }

    /// <summary>From the folder Resources/ beside the running assembly; the same object for the same path.</summary>
    public static class Resources
    {
        internal static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();

        /// <summary>
        /// With these options only public fields and properties are read, and SerializeField is not
        /// honoured. Private [SerializeField] fields keep their defaults, unlike in Unity's
        /// serialized assets.
        /// </summary>
        private static readonly JsonSerializerOptions Json = new JsonSerializerOptions
        {
            IncludeFields = true, PropertyNameCaseInsensitive = true, AllowTrailingCommas = true,
            ReadCommentHandling = JsonCommentHandling.Skip, Converters = { new JsonStringEnumConverter() }
        };

        /// <summary>TextAsset: the file path, path.txt, path.bytes or path.json. A ScriptableObject
        /// type: path.json, its public fields as JSON. Null when missing.</summary>
        public static T Load<T>(string path) where T : Object
        {
            if (cache.TryGetValue((path, typeof(T)), out var found)) return (T)found;
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            Object result = null;
            // Only text files and ScriptableObject JSON load here. Prefabs, textures, audio and
            // any other type give null, where Unity would load the asset.
            if (typeof(T).IsAssignableFrom(typeof(TextAsset)))
            {
                var match = new[] { "", ".txt", ".bytes", ".json" }.Select(e => file + e).FirstOrDefault(File.Exists);
                if (match != null) result = new TextAsset(File.ReadAllBytes(match));
            }
            else if (typeof(ScriptableObject).IsAssignableFrom(typeof(T)) && File.Exists(file + ".json"))
                result = (Object)JsonSerializer.Deserialize(File.ReadAllText(file + ".json"), typeof(T), Json);
            if (result == null) return null;
            result.name = Path.GetFileName(path);
            cache[(path, typeof(T))] = result;
            return (T)result;
        }

        /// <summary>Every live component of type T, active or not, the prefabs' included.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            // Only components are searched. Unity's FindObjectsOfTypeAll also returns loaded
            // assets such as ScriptableObjects and materials.
            return EngineHost.components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
        }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        /// <summary>Host API (the engine's Create takes samples): a clip with a name and a length in seconds.</summary>
        public static AudioClip Create(string name, float length) { return new AudioClip { name = name, length = length }; }
    }

    /// <summary>A non-looping source stops playing once its clip's length has passed (game time).</summary>
    public class AudioSource : Behaviour
    {
        /// <summary>Host API, not the engine's: "play NAME", "stop NAME", "oneshot NAME" (+ " (muted)").</summary>
        public static readonly List<string> Log = new List<string>();

        private bool _loop;
        [NonSerialized] private bool _playing;
        [NonSerialized] private double _start;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool mute { get; set; }

        /// <summary>Turning loop off lets the current round of the clip finish.</summary>
        public bool loop
        {
            get { return _loop; }
            set
            {
                if (_loop && !value && _playing && clip != null && clip.length > 0)
                    _start += Math.Floor((EngineHost.now - _start) / clip.length) * clip.length;
                _loop = value;
            }
        }

        public bool isPlaying { get { return _playing && clip != null && (_loop || EngineHost.now - _start < clip.length); } }

        public void Play()
        {
            _playing = true;
            _start = EngineHost.now;
            Record("play", clip);
        }

        public void Stop()
        {
            if (isPlaying) Record("stop", clip);
            _playing = false;
        }

        public void PlayOneShot(AudioClip clip) { Record("oneshot", clip); }

        private void Record(string what, AudioClip c) { Log.Add(what + " " + (c == null ? "(none)" : c.name) + (mute ? " (muted)" : "")); }
    }

    public enum KeyCode
    {
        /// <summary>
        /// A small subset of Unity's key codes, with the same numbers, e.g. Space = 32 and A = 97.
        /// </summary>
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
    }

    public static class Input
    {
        /// <summary>True during the frame after the host's EngineHost.PressKey.</summary>
        public static bool GetKeyDown(KeyCode key) { return EngineHost.keysDown.Contains(key); }
    }

    [Serializable]
    public class GUIStyle
    {
        public float fixedWidth { get; set; }
        public float fixedHeight { get; set; }
    }

    /// <summary>What is drawn is kept for the host (EngineHost.GuiLabels / GuiButtons).</summary>
    public static class GUI
    {
        /// <summary>
        /// The rect and style are ignored and nothing is drawn; only the text is kept.
        /// </summary>
        public static void Label(Rect position, string text) { EngineHost.guiLabelsNext.Add(text); }
        public static void Label(Rect position, string text, GUIStyle style) { Label(position, text); }

        /// <summary>True in the OnGUI pass right after the host pressed this text.</summary>
        public static bool Button(Rect position, string text)
        {
            EngineHost.guiButtonsNext.Add(text);
            // Matching is by text alone, not by a click inside the rect. Every button drawn with
            // the pressed text returns true in that pass.
            return text == EngineHost.guiPress;
        }
    }

    /// <summary>A real HTTP GET, run in the background.</summary>
    public class WWW : IDisposable
    {
        private static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private readonly Task<string> _task;

        public WWW(string url)
        {
            this.url = url;
            try { _task = Http.GetStringAsync(url); }
            catch (Exception e) { _task = Task.FromException<string>(e); }
        }

        public string url { get; }
        public bool isDone { get { return _task.IsCompleted; } }
        public string text { get { return _task.IsCompletedSuccessfully ? _task.Result : ""; } }

        public string error
        {
            get
            {
                if (!_task.IsCompleted || _task.IsCompletedSuccessfully) return null;
                return _task.IsCanceled ? "timed out" : _task.Exception.GetBaseException().Message;
            }
        }

        /// <summary>
        /// Does nothing here, so a running request continues. Unity's Dispose aborts an unfinished
        /// download.
        /// </summary>
        public void Dispose() { }
    }

    /// <summary>No Android here: each call is kept in EngineHost.AndroidCalls as "Class.method(args)".</summary>
    public class AndroidJavaObject : IDisposable
    {
        private readonly string _label;

        public AndroidJavaObject(string className, params object[] args)
        {
            _label = className;
            Record("new " + className, args);
        }

        protected AndroidJavaObject(bool record, string label) { _label = label; }

        public void Call(string methodName, params object[] args) { Record(_label + "." + methodName, args); }
        public T Call<T>(string methodName, params object[] args) { Record(_label + "." + methodName, args); return Result<T>(_label + "." + methodName + "()"); }
        public void CallStatic(string methodName, params object[] args) { Record(_label + "." + methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { Record(_label + "." + methodName, args); return Result<T>(_label + "." + methodName + "()"); }

        /// <summary>A string field gives its own name; an object field a new object.</summary>
        public T GetStatic<T>(string fieldName)
        {
            if (typeof(T) == typeof(string)) return (T)(object)fieldName;
            return Result<T>(_label + "." + fieldName);
        }

        private static T Result<T>(string label)
        {
            // With no Java behind the call, any result other than an AndroidJavaObject is
            // default(T), e.g. 0, false or null.
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(false, label) : default(T);
        }

        private static void Record(string call, object[] args)
        {
            EngineHost.AndroidCalls.Add(call + "(" + string.Join(", ", (args ?? new object[0]).Select(a => a == null ? "null" : a.ToString())) + ")");
        }

        public override string ToString() { return _label; }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(false, className) { }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    /// <summary>
    /// Here and in Space, Tooltip and Header the arguments are dropped. Unity keeps them in public
    /// fields, such as min and max here.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }

    /// <summary>AddComponent adds the required (non-abstract) components first.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// Unity also has a third field, m_Type2, with a three-type constructor. Here at most two
        /// types are required.
        /// </summary>
        public Type m_Type0, m_Type1;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>The name is EngineHost.ActiveSceneName (set by the host).</summary>
        public static Scene GetActiveScene() { return new Scene { name = EngineHost.ActiveSceneName }; }

        /// <summary>Only recorded (EngineHost.LoadedScenes) and made the active name; nothing is unloaded.</summary>
        public static void LoadScene(string sceneName)
        {
            EngineHost.LoadedScenes.Add(sceneName);
            EngineHost.ActiveSceneName = sceneName;
        }
    }
}
