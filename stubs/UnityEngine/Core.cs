// Stands in for the Unity engine: objects and components, the player loop (life cycle, coroutines,
// invokes), scenes, time, input, application, logging, preferences and resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        // What the player's show command prints of it; empty for what shows nothing.
        public override string ToString() { return ""; }
    }

    public class ScriptableObject : Object { }

    public class Sprite : Object { }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class Coroutine
    {
        internal IEnumerator routine;
        internal int frame;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { routine = routine };
            PlayerLoop.coroutines.Add(c);
            PlayerLoop.Step(c);
            return c;
        }

        public void Invoke(string methodName, float time)
        {
            PlayerLoop.invokes.Add(Tuple.Create(this, methodName, Time.now + time));
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        bool active = true;
        readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            AddComponent(typeof(Transform));
            PlayerLoop.objects.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            // No OnEnable or OnDisable is sent, unlike Unity.
            active = value;
            if (value) PlayerLoop.AwakeAll();
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            // As Unity's serializer does: null public fields of [Serializable] plain classes get an instance.
            foreach (var f in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
                if (f.GetValue(c) == null && f.FieldType.IsClass && f.FieldType.IsDefined(typeof(SerializableAttribute), false) && !f.FieldType.IsArray
                    && f.FieldType != typeof(string) && !f.FieldType.IsGenericType && !typeof(Object).IsAssignableFrom(f.FieldType))
                    f.SetValue(c, RuntimeHelpers.GetUninitializedObject(f.FieldType));
            components.Add(c);
            PlayerLoop.AwakeAll();
            return c;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

        public void SendMessage(string methodName)
        {
            // A message no component has is silently skipped, whereas Unity's SendMessage logs an
            // error by default; only parameterless methods are found.
            foreach (var c in components.ToArray()) PlayerLoop.Send(c, methodName);
        }

        public static GameObject Find(string name)
        {
            return PlayerLoop.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        }
    }

    // Runs the frames that the Unity player would run: the player program steps it.
    public static class PlayerLoop
    {
        public static float FrameTime = 0.05f;
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Tuple<MonoBehaviour, string, double>> invokes = new List<Tuple<MonoBehaviour, string, double>>();
        internal static bool building;
        static int frameCount;
        static readonly Dictionary<Tuple<Type, string>, MethodInfo> messages = new Dictionary<Tuple<Type, string>, MethodInfo>();

        public static GameObject[] Objects { get { return objects.ToArray(); } }

        static IEnumerable<MonoBehaviour> Live()
        {
            return objects.ToArray().SelectMany(o => o.GetComponents<MonoBehaviour>())
                .Where(b => b.enabled && b.gameObject.activeInHierarchy);
        }

        // One frame: a pending scene load, then Start, Update, invokes, coroutines and OnGUI.
        public static void Frame()
        {
            if (SceneManager.pending != null) SceneManager.Load();
            frameCount++;
            // Game time grows by the fixed FrameTime each frame, unlike Unity's measured frame
            // durations.
            Time.now += FrameTime;
            foreach (var b in Live()) if (!b.started) { b.started = true; Send(b, "Start"); }
            // No LateUpdate or FixedUpdate is sent, unlike Unity, and OnGUI gets one call per
            // frame rather than one per GUI event.
            foreach (var b in Live()) if (b.started) Send(b, "Update");
            foreach (var i in invokes.Where(i => i.Item3 <= Time.now + 1e-6).ToArray())
            {
                invokes.Remove(i);
                Send(i.Item1, i.Item2);
            }
            foreach (var c in coroutines.ToArray())
            {
                var op = c.routine.Current as AsyncOperation;
                // Any other yielded value resumes on the next frame, so yields that wait for time
                // in Unity do not wait here; coroutines also go on when their object turns
                // inactive, which stops them in Unity.
                if (c.frame != frameCount && (op == null || op.isDone)) Step(c);
            }
            foreach (var b in Live()) Send(b, "OnGUI");
            GUILayout.EndFrame();
            Input.touches.Clear();
        }

        // Runs frames until that much game time has passed.
        public static void Run(float seconds)
        {
            double end = Time.now + seconds - 1e-6;
            while (Time.now < end) Frame();
        }

        internal static void Step(Coroutine c)
        {
            c.frame = frameCount;
            try
            {
                if (!c.routine.MoveNext()) coroutines.Remove(c);
            }
            catch (Exception e)
            {
                coroutines.Remove(c);
                Debug.LogException(e);
            }
        }

        internal static void AwakeAll()
        {
            if (building) return;
            foreach (var b in objects.ToArray().Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<MonoBehaviour>()))
                if (!b.awoken) { b.awoken = true; Send(b, "Awake"); }
        }

        internal static void Send(Component c, string message)
        {
            var key = Tuple.Create(c.GetType(), message);
            MethodInfo m;
            if (!messages.TryGetValue(key, out m))
                messages[key] = m = c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (m == null) return;
            try { m.Invoke(c, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }
    }

    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
    }

    public static class Time
    {
        internal static double now, levelStart;
        public static float time { get { return (float)now; } }
        public static float timeSinceLevelLoad { get { return (float)(now - levelStart); } }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase;
    }

    public static class Input
    {
        internal static List<Touch> touches = new List<Touch>();
        public static int touchCount { get { return touches.Count; } }
        public static Touch GetTouch(int index) { return touches[index]; }

        // The player's part: a touch on the screen for the next frame.
        public static void AddTouch(TouchPhase phase) { touches.Add(new Touch { phase = phase }); }
    }

    public enum RuntimePlatform { LinuxPlayer, Android }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        /// <summary>
        /// Always LinuxPlayer here, whereas Unity reports the platform the player runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static int targetFrameRate;
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>
        /// A temporary folder here, not Unity's per-platform application folder.
        /// </summary>
        public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-player-data");
    }

    public static class QualitySettings
    {
        public static int vSyncCount;
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
    }

    public static class Random
    {
        static System.Random random = new System.Random();
        public static int Range(int min, int max) { return random.Next(min, max); }
    }

    public static class PlayerPrefs
    {
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, string> Read()
        {
            return File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
        }

        /// <summary>
        /// Each Set writes the file at once, where Unity keeps prefs in memory until Save or quit.
        /// </summary>
        static void Write(string key, string value)
        {
            var prefs = Read();
            prefs[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(prefs));
        }

        public static string GetString(string key, string defaultValue)
        {
            string value;
            return Read().TryGetValue(key, out value) ? value : defaultValue;
        }

        /// <summary>
        /// Values are stored as text, so GetInt on non-numeric text from SetString throws here,
        /// whereas Unity returns the default.
        /// </summary>
        public static int GetInt(string key, int defaultValue) { return int.Parse(GetString(key, defaultValue.ToString())); }
        public static void SetString(string key, string value) { Write(key, value); }
        public static void SetInt(string key, int value) { Write(key, value.ToString()); }
    }

    // Unity's Resources folder: the Resources folder copied beside the build. As in Unity, a path
    // loaded once hands back the same asset object for the rest of the run.
    public static class Resources
    {
        static readonly JsonSerializerOptions json = new JsonSerializerOptions { IncludeFields = true };
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = systemTypeInstance + ":" + path;
            Object asset;
            if (loaded.TryGetValue(key, out asset)) return asset;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            // Only ScriptableObjects from .json files and Sprites from .png files load here; any
            // other type gives null, where Unity loads any asset type.
            if (typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance) && File.Exists(file + ".json"))
                asset = (Object)JsonSerializer.Deserialize(File.ReadAllText(file + ".json"), systemTypeInstance, json);
            else if (systemTypeInstance == typeof(Sprite) && File.Exists(file + ".png"))
                asset = new Sprite();
            if (asset != null)
            {
                asset.name = Path.GetFileName(path);
                loaded.Add(key, asset);
            }
            return asset;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public abstract class PropertyAttribute : Attribute { }

    public class HeaderAttribute : PropertyAttribute
    {
        public HeaderAttribute(string header) { }
    }

    public sealed class ExecuteInEditMode : Attribute { }

    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// The type is ignored, whereas Unity's AddComponent also adds the required component.
        /// </summary>
        public RequireComponent(Type requiredComponent) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static string pending;
        static AsyncOperation operation;

        // The player's part: what builds the scene's objects, as the scene file would.
        public static void Register(string sceneName, Action build) { builders[sceneName] = build; }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            // The mode is ignored: every load replaces all objects, unlike Unity's additive mode.
            pending = sceneName;
            return operation = new AsyncOperation();
        }

        internal static void Load()
        {
            string name = pending;
            pending = null;
            PlayerLoop.objects.Clear();
            PlayerLoop.coroutines.Clear();
            PlayerLoop.invokes.Clear();
            Time.levelStart = Time.now;
            Console.WriteLine("[scene] " + name);
            PlayerLoop.building = true;
            try { builders[name](); }
            finally { PlayerLoop.building = false; }
            operation.isDone = true;
            PlayerLoop.AwakeAll();
        }
    }
}
