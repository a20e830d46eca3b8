// Stand-in for the Unity engine API (UnityEngine): the frame loop and lifecycle messages behind the stand-in.
// Host API: not the engine's; used by examples/Host and tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    /// <summary>Host API: not the engine's; used by examples/Host and tests.</summary>
    public static class EngineHost
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        private static readonly List<KeyValuePair<double, Action>> timers = new List<KeyValuePair<double, Action>>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        internal static List<string> guiLabelsNext = new List<string>(), guiButtonsNext = new List<string>();
        internal static string guiPress, pendingGuiPress;
        internal static double now;
        internal static int frame;

        /// <summary>Labels and buttons drawn in the last OnGUI pass.</summary>
        public static List<string> GuiLabels { get; private set; } = new List<string>();
        public static List<string> GuiButtons { get; private set; } = new List<string>();
        public static readonly List<string> OpenedUrls = new List<string>();
        public static bool QuitRequested { get; internal set; }
        public static readonly List<string> AndroidCalls = new List<string>();
        public static readonly List<string> LoadedScenes = new List<string>();
        public static string ActiveSceneName { get; set; } = "";
        /// <summary>What Application.platform answers; Android unless the host or a test says otherwise.</summary>
        public static RuntimePlatform Platform { get; set; } = RuntimePlatform.Android;
        /// <summary>Exceptions thrown by scripts called from the engine (logged, and the loop goes on).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        public static string PersistentDataPath { get; set; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "engine-standin");



        public static void PressKey(KeyCode key) { pendingKeys.Add(key); }
        public static void PressGuiButton(string text) { pendingGuiPress = text; }
        public static void SendApplicationFocus(bool focused)
        {
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour m && m.isActiveAndEnabled) Lifecycle.Call(m, "OnApplicationFocus", focused);
        }

        /// <summary>Runs the action from the frame loop once the game time has advanced by seconds.</summary>
        public static void After(float seconds, Action action)
        {
            if (float.IsPositiveInfinity(seconds)) return;
            timers.Add(new KeyValuePair<double, Action>(now + seconds, action));
        }

        /// <summary>Forgets every object (no callbacks), pending work, time, input, GUI, records and stand-in settings.</summary>
        public static void Reset()
        {
            foreach (var go in objects) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
            foreach (var c in coroutines) c.done = true;
            objects.Clear(); components.Clear(); coroutines.Clear(); pendingDestroy.Clear(); timers.Clear();
            keysDown.Clear(); pendingKeys.Clear(); guiPress = pendingGuiPress = null;
            GuiLabels = new List<string>(); GuiButtons = new List<string>();
            now = 0; frame = 0; Time.deltaTime = 0;
            OpenedUrls.Clear(); QuitRequested = false; AndroidCalls.Clear(); LoadedScenes.Clear(); ActiveSceneName = ""; Platform = RuntimePlatform.Android;
            Exceptions.Clear(); AudioSource.Log.Clear(); Resources.cache.Clear();
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            Social.ResetStandIn();
        }

        /// <summary>One frame: Start, Update, timers, coroutines, animators, OnGUI,
        /// WaitForEndOfFrame coroutines, end-of-frame destroys.</summary>
        public static void Frame(float deltaTime)
        {
            frame++;
            Time.deltaTime = deltaTime;
            now += deltaTime;
            keysDown.Clear();
            keysDown.UnionWith(pendingKeys);
            pendingKeys.Clear();

            // Unlike Unity, this loop never sends FixedUpdate or LateUpdate. Apart from lifecycle
            // calls, scripts get only Start, Update and OnGUI from each frame.
            foreach (var m in Behaviours()) if (!m.started && m.isActiveAndEnabled) RunStart(m);
            foreach (var m in Behaviours())
            {
                if (!m.isActiveAndEnabled) continue;
                if (!m.started) RunStart(m);
                if (m.isActiveAndEnabled) Lifecycle.Call(m, "Update");
            }

            var due = timers.Where(t => t.Key <= now + 1e-6).OrderBy(t => t.Key).ToList();
            foreach (var t in due) { timers.Remove(t); Safe(t.Value); }

            foreach (var c in coroutines.ToArray()) if (!c.done && c.Ready(false)) c.Step();

            foreach (var c in components.ToArray())
                if (c is Animator a && a.isActiveAndEnabled) Safe(() => a.Tick(deltaTime));

            guiPress = pendingGuiPress;
            pendingGuiPress = null;
            guiLabelsNext = new List<string>();
            guiButtonsNext = new List<string>();
            // OnGUI runs once per frame here, with no event to inspect. Unity calls it at least
            // twice per frame (layout and repaint) and once more for each input event.
            foreach (var m in Behaviours()) if (m.isActiveAndEnabled) Lifecycle.Call(m, "OnGUI");
            GuiLabels = guiLabelsNext;
            GuiButtons = guiButtonsNext;
            guiPress = null;

            foreach (var c in coroutines.ToArray()) if (!c.done && c.Ready(true)) c.Step();
            coroutines.RemoveAll(c => c.done);

            for (int i = 0; i < pendingDestroy.Count; i++)
            {
                var o = pendingDestroy[i];
                Safe(() => Object.DestroyImmediate(o));
            }
            pendingDestroy.Clear();
            components.RemoveAll(c => c.destroyed);
        }

        private static MonoBehaviour[] Behaviours() { return components.OfType<MonoBehaviour>().ToArray(); }

        private static void RunStart(MonoBehaviour m)
        {
            m.started = true;
            Lifecycle.Call(m, "Start");
        }

        internal static void Safe(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static void Log(string line)
        {
            Console.Error.WriteLine(line);
        }
    }

    /// <summary>Lifecycle messages: Awake, OnEnable, OnDisable, OnDestroy on (de)activation.</summary>
    internal static class Lifecycle
    {
        internal static void Call(Component c, string message, object arg = null)
        {
            var m = Messages.Find(c.GetType(), message, arg != null);
            if (m != null) EngineHost.Safe(() => Messages.Invoke(c, m, arg));
        }

        /// <summary>The object is active in hierarchy: Awake once, then OnEnable if enabled.</summary>
        internal static void Wake(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                if (c is MonoBehaviour) Call(c, "Awake");
            }
            if (c is Behaviour b && b.enabled && !c.destroyed && c.go.activeInHierarchy) Enable(b);
        }

        internal static void Enable(Behaviour b)
        {
            if (b.live) return;
            b.live = true;
            b.OnEngineEnable();
            if (b is MonoBehaviour) Call(b, "OnEnable");
        }

        internal static void Disable(Behaviour b)
        {
            if (!b.live) return;
            b.live = false;
            if (b is MonoBehaviour) Call(b, "OnDisable");
        }

        internal static void Activate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (!c.destroyed) Wake(c);
            }
            foreach (var child in go.transform._children.ToArray())
                if (child.gameObject.activeInHierarchy) Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c is Behaviour b) Disable(b);
                if (c is MonoBehaviour m) m.StopAllCoroutines();
            }
            foreach (var child in go.transform._children.ToArray())
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }
    }

    /// <summary>Methods by name: public or not, the nearest declaration up the class chain; cached per type.</summary>
    internal static class Messages
    {
        private static readonly Dictionary<(Type, string, bool), MethodInfo> cache = new Dictionary<(Type, string, bool), MethodInfo>();
        private const BindingFlags Methods = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>With an argument, a one-parameter overload is preferred, else a parameterless one.</summary>
        internal static MethodInfo Find(Type type, string name, bool withArg = false)
        {
            if (cache.TryGetValue((type, name, withArg), out var found)) return found;
            for (var t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(Methods)
                    .Where(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
                    .OrderBy(m => m.GetParameters().Length == (withArg ? 1 : 0) ? 0 : 1).FirstOrDefault();
            return cache[(type, name, withArg)] = found;
        }

        /// <summary>Calls m with arg if it takes one; exceptions come out unwrapped. An IEnumerator result is started as a coroutine.</summary>
        internal static void Invoke(object target, MethodInfo m, object arg)
        {
            var ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
            {
                var pt = ps[0].ParameterType;
                if (arg == null) arg = pt.IsValueType ? Activator.CreateInstance(pt) : null;
                else if (!pt.IsInstanceOfType(arg) && arg is IConvertible) arg = Convert.ChangeType(arg, pt);
                args = new[] { arg };
            }
            object result;
            try { result = m.Invoke(target, args); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
            if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
        }
    }
}
