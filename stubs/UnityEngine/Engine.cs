// Stand-in for Unity's main loop and static services (UnityEngine is not rebuilt here). Engine is
// stand-in only: a host, a test or the example runs frames with it, as the engine would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        internal class Invoke
        {
            public MonoBehaviour owner;
            public string method;
            public float next, rate;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invoke> invokes = new List<Invoke>();
        static readonly List<KeyValuePair<Object, float>> sDestroys = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo> sMethods = new Dictionary<string, MethodInfo>();
        static readonly Stopwatch sClock = Stopwatch.StartNew();
        internal static object pendingLevel;

        /// <summary>Seconds since the engine started.</summary>
        internal static float Clock { get { return (float)sClock.Elapsed.TotalSeconds; } }

        /// <summary>
        /// One frame: Start for new behaviours, Update, repeating invokes, coroutines, then the
        /// destroys that are due and a pending level load.
        /// </summary>
        public static void Frame()
        {
            float Now = Clock;
            Time.deltaTime = Now - Time.time;
            Time.time = Now;
            Time.frameCount++;

            MonoBehaviour[] Behaviours = Live().ToArray();
            foreach (MonoBehaviour Behaviour in Behaviours.Where(b => !b.started))
            {
                Behaviour.started = true;
                object Result;
                Call(Behaviour, "Start", out Result);
                if (Result is IEnumerator) Behaviour.StartCoroutine((IEnumerator)Result);
            }
            foreach (MonoBehaviour Behaviour in Behaviours) if (IsLive(Behaviour)) Call(Behaviour, "Update");

            foreach (Invoke Item in invokes.ToArray())
            {
                if (Item.owner.destroyed) { invokes.Remove(Item); continue; }
                if (Time.time < Item.next) continue;
                Item.next += Item.rate;
                Call(Item.owner, Item.method);
            }

            foreach (Coroutine Routine in coroutines.ToArray())
            {
                if (Routine.owner.destroyed || !Routine.owner.gameObject.activeInHierarchy) Routine.done = true;
                else if (Routine.Ready) Routine.Step();
                if (Routine.done) coroutines.Remove(Routine);
            }

            for (int i = 0; i < sDestroys.Count; i++)
            {
                if (sDestroys[i].Value > Clock) continue;
                Object Target = sDestroys[i].Key;
                sDestroys.RemoveAt(i--);
                Target.DestroyNow();
            }

            if (pendingLevel != null)
            {
                foreach (GameObject Go in objects.Where(o => o.transform.parent is null && !o.keepOnLoad).ToArray()) Go.DestroyNow();
                if (pendingLevel is int) Application.loadedLevel = (int)pendingLevel;
                else Application.loadedLevelName = (string)pendingLevel;
                pendingLevel = null;
            }
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++) { Frame(); Thread.Sleep(5); }
        }

        public static void RunFor(float seconds)
        {
            float End = Clock + seconds;
            while (Clock < End) { Frame(); Thread.Sleep(5); }
        }

        /// <summary>Runs frames until the condition holds; false when it did not within the timeout.</summary>
        public static bool RunUntil(Func<bool> condition, float timeoutSeconds = 10)
        {
            float End = Clock + timeoutSeconds;
            while (!condition())
            {
                if (Clock > End) return false;
                Frame();
                Thread.Sleep(5);
            }
            return true;
        }

        /// <summary>Destroys every object and forgets every routine: a fresh, empty scene.</summary>
        public static void Reset()
        {
            foreach (GameObject Go in objects.ToArray()) Go.DestroyNow();
            objects.Clear();
            coroutines.Clear();
            invokes.Clear();
            sDestroys.Clear();
            pendingLevel = null;
            Input.ReleaseMouse();
        }

        static IEnumerable<MonoBehaviour> Live()
        {
            return objects.ToArray().SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(IsLive);
        }

        static bool IsLive(MonoBehaviour Behaviour)
        {
            return !Behaviour.destroyed && Behaviour.awoken && Behaviour.enabled && Behaviour.gameObject.activeInHierarchy;
        }

        internal static void DestroyLater(Object Target, float Delay)
        {
            sDestroys.Add(new KeyValuePair<Object, float>(Target, Clock + Delay));
        }

        internal static void Awaken(Component Component)
        {
            MonoBehaviour Behaviour = Component as MonoBehaviour;
            if (Behaviour == null || Behaviour.awoken) return;
            Behaviour.awoken = true;
            Call(Behaviour, "Awake");
            if (Behaviour.enabled && Behaviour.gameObject.activeInHierarchy) Enable(Behaviour);
        }

        internal static void Enable(MonoBehaviour Behaviour)
        {
            if (Behaviour.enableCalled) return;
            Behaviour.enableCalled = true;
            Call(Behaviour, "OnEnable");
        }

        internal static void Disable(MonoBehaviour Behaviour)
        {
            if (!Behaviour.enableCalled) return;
            Behaviour.enableCalled = false;
            Call(Behaviour, "OnDisable");
        }

        /// <summary>The object and its children wake, enable or disable as their activity changed.</summary>
        internal static void ActivationChanged(GameObject Go)
        {
            bool Active = Go.activeInHierarchy;
            foreach (MonoBehaviour Behaviour in Go.components.OfType<MonoBehaviour>().ToArray())
            {
                if (!Active) Disable(Behaviour);
                else if (!Behaviour.awoken) Awaken(Behaviour);
                else if (Behaviour.enabled) Enable(Behaviour);
            }
            foreach (Transform Child in Go.transform.children.ToArray())
                if (Child.gameObject.activeSelf) ActivationChanged(Child.gameObject);
        }

        internal static bool Call(MonoBehaviour Target, string Method)
        {
            object Result;
            return Call(Target, Method, out Result);
        }

        /// <summary>
        /// Calls a method without parameters by name, public or not, declared on the class or a
        /// base class, as Unity calls its messages; an exception is logged, not thrown.
        /// </summary>
        internal static bool Call(MonoBehaviour Target, string Method, out object Result)
        {
            Result = null;
            Type Type = Target.GetType();
            string Key = Type.FullName + "/" + Method;
            MethodInfo Info;
            if (!sMethods.TryGetValue(Key, out Info))
            {
                for (; Info == null && Type != typeof(MonoBehaviour); Type = Type.BaseType)
                    Info = Type.GetMethod(Method, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                sMethods[Key] = Info;
            }
            if (Info == null) return false;
            try
            {
                Result = Info.Invoke(Target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
            return true;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Input
    {
        static bool sHeld;
        static int sPressFrame = -1;

        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// Only the left button (0) is modelled here, and any other button reads as not pressed.
        /// Unity also reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && sHeld && Time.frameCount == sPressFrame; }
        public static bool GetMouseButton(int button) { return button == 0 && sHeld; }

        // Stand-in only: what a player's mouse would do, for the frames that follow.
        public static void MoveMouse(Vector3 position) { mousePosition = position; }
        public static void PressMouse() { sHeld = true; sPressFrame = Time.frameCount + 1; }
        public static void ReleaseMouse() { sHeld = false; }
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed at 1280 by 720 and can be set here. Unity's Screen.width and height are
        /// read-only and give the real window size.
        /// </summary>
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
    }

    public static class Application
    {
        /// <summary>
        /// These are fixed values that a caller may set. In Unity, isEditor and platform are
        /// read-only and describe where the player actually runs.
        /// </summary>
        public static bool isEditor { get; set; } = true;
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxEditor;
        public static int loadedLevel { get; internal set; }
        public static string loadedLevelName { get; internal set; }
        // Stand-in only: what OpenURL and Quit asked for.
        public static string openedURL { get; private set; }
        public static bool quitRequested { get; private set; }

        /// <summary>At the end of the frame every object not kept by DontDestroyOnLoad is destroyed.</summary>
        public static void LoadLevel(int index) { Engine.pendingLevel = index; }
        public static void LoadLevel(string name) { Engine.pendingLevel = name; }
        /// <summary>
        /// Nothing is opened here; Unity hands the URL to the system's browser.
        /// </summary>
        public static void OpenURL(string url) { openedURL = url; }
        /// <summary>
        /// The process keeps running here, whereas a built Unity player shuts the application down.
        /// </summary>
        public static void Quit() { quitRequested = true; }
    }

    public static class Debug
    {
        /// <summary>
        /// Messages go to standard output, and warnings and errors are marked only by a text
        /// prefix. Unity writes them to its console and log with a log type and a stack trace.
        /// </summary>
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    /// <summary>Kept for the process only.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> sValues = new Dictionary<string, object>();

        public static void SetString(string key, string value) { sValues[key] = value; }
        public static void SetInt(string key, int value) { sValues[key] = value; }
        public static void SetFloat(string key, float value) { sValues[key] = value; }
        public static string GetString(string key) { object v; return sValues.TryGetValue(key, out v) ? v as string ?? "" : ""; }
        public static int GetInt(string key) { object v; return sValues.TryGetValue(key, out v) && v is int ? (int)v : 0; }
        public static float GetFloat(string key) { object v; return sValues.TryGetValue(key, out v) && v is float ? (float)v : 0; }
    }

    /// <summary>Stand-in for the device's Java side: each Call is recorded and nothing answers.</summary>
    public class AndroidJavaObject : IDisposable
    {
        public static readonly List<string> Calls = new List<string>();
        readonly string mClassName;

        public AndroidJavaObject(string className) { mClassName = className; }

        public void Call(string methodName, params object[] args)
        {
            IEnumerable<object> Flat = args.SelectMany(a => a is string[] ? (string[])a : new[] { a });
            lock (Calls) Calls.Add(mClassName + "." + methodName + "(" + string.Join(",", Flat) + ")");
        }

        public T GetStatic<T>(string fieldName)
        {
            // Only a field of type AndroidJavaObject gives a value, an object named after the
            // field, and every other type gives the default. Unity reads the static field from the
            // Java side.
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(mClassName + "." + fieldName) : default(T);
        }

        /// <summary>
        /// Nothing is released here; Unity frees the Java reference.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
