/*
 * Stand-in for the Unity engine's services (the engine can't be had here): time, screen, input,
 * camera, application, log, PlayerPrefs (kept in a file under persistentDataPath), Resources (read
 * from Resources/ beside the program), assets, JsonUtility (through Newtonsoft.Json), WWW (a real
 * GET through HttpClient, which honours http_proxy) and the Android bridge, which only logs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime
        {
            // Always one sixtieth here, so game time follows the frame count. In Unity, deltaTime
            // is the measured length of the last frame.
            get { return 1f / 60; }
        }

        public static float time { get; internal set; }

        public static int frameCount { get; internal set; }

        /// <summary>
        /// Not Unity API: the game time that a number of frames take, as tweens and WaitForSeconds both
        /// measure it: whole frames, with a little to spare, so that the float rounding of 1/60 never
        /// puts off what ends in a frame.
        /// </summary>
        internal static float Seconds(int frames)
        {
            return frames * deltaTime + 0.0001f;
        }
    }

    /// <summary>The device's screen: 1080 x 1920, or the size that SCREEN_SIZE gives ("1536x2048").</summary>
    public static class Screen
    {
        private static readonly int[] size = Size(Environment.GetEnvironmentVariable("SCREEN_SIZE"));

        public static int width
        {
            get { return size[0]; }
        }

        public static int height
        {
            get { return size[1]; }
        }

        private static int[] Size(string setting)
        {
            string[] parts = (setting ?? "").Split('x');
            return parts.Length == 2 && int.TryParse(parts[0], out int w) && int.TryParse(parts[1], out int h)
                ? new[] { w, h } : new[] { 1080, 1920 };
        }
    }

    public enum KeyCode
    {
        None,
        Escape
    }

    public static class Input
    {
        private static bool button;
        private static bool buttonBefore;
        private static bool fedButton;
        private static KeyCode fedKey;
        private static KeyCode key;

        public static Vector3 mousePosition { get; private set; }

        /// <summary>Not Unity API: the host's input for the coming frame.</summary>
        public static void Feed(Vector3 screenPosition, bool pressed, KeyCode keyDown = KeyCode.None)
        {
            mousePosition = screenPosition;
            fedButton = pressed;
            fedKey = keyDown;
        }

        internal static void BeginFrame()
        {
            buttonBefore = button;
            button = fedButton;
            key = fedKey;
            fedKey = KeyCode.None;
        }

        public static bool GetMouseButtonDown(int index)
        {
            // Only button 0 is ever fed here, so any other index gives false. Unity also reports
            // the right and middle buttons.
            return index == 0 && button && !buttonBefore;
        }

        public static bool GetMouseButtonUp(int index)
        {
            return index == 0 && !button && buttonBefore;
        }

        public static bool GetMouseButton(int index)
        {
            return index == 0 && button;
        }

        public static bool GetKeyDown(KeyCode code)
        {
            return key == code;
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public static Camera main
        {
            get
            {
                GameObject go = GameObject.FindGameObjectWithTag("MainCamera");
                return go == null ? null : go.GetComponent<Camera>();
            }
        }

        /// <summary>
        /// Treats the camera as orthographic and unrotated, covering the whole screen. Unity also
        /// applies the camera's rotation, its perspective projection when set, and its viewport
        /// rect.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float aspect = (float)Screen.width / Screen.height;
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width - 0.5f) * 2 * orthographicSize * aspect,
                c.y + (p.y / Screen.height - 0.5f) * 2 * orthographicSize, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            float aspect = (float)Screen.width / Screen.height;
            Vector3 c = transform.position;
            return new Vector3(((p.x - c.x) / (2 * orthographicSize * aspect) + 0.5f) * Screen.width,
                ((p.y - c.y) / (2 * orthographicSize) + 0.5f) * Screen.height, p.z - c.z);
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor,
        WindowsEditor,
        IPhonePlayer,
        Android,
        LinuxPlayer
    }

    public enum SystemLanguage
    {
        English,
        French,
        German,
        Portuguese,
        Spanish,
        Vietnamese,
        Unknown
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>Not Unity API: set by Quit, read by the host's loop.</summary>
        public static bool quitRequested { get; private set; }

        public static RuntimePlatform platform
        {
            // Always Android in this stub, whatever the host. Unity reports the platform the
            // player runs on.
            get { return RuntimePlatform.Android; }
        }

        public static string persistentDataPath
        {
            get
            {
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "cardgame");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static SystemLanguage systemLanguage
        {
            get
            {
                string lang = (Environment.GetEnvironmentVariable("LANG") ?? "en").ToLowerInvariant();
                string[] codes = { "en", "fr", "de", "pt", "es", "vi" };
                int index = Array.FindIndex(codes, c => lang.StartsWith(c));
                return index < 0 ? SystemLanguage.Unknown : (SystemLanguage)index;
            }
        }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            // Only sets the flag for the host's loop to read. In Unity, Quit ends the player.
            quitRequested = true;
        }

        internal static void Log(string condition, string stackTrace, LogType type)
        {
            Console.WriteLine((type == LogType.Log ? "" : type + ": ") + condition);
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Application.Log(message == null ? "Null" : message.ToString(), "", LogType.Log);
        }

        public static void LogWarning(object message)
        {
            Application.Log(message == null ? "Null" : message.ToString(), "", LogType.Warning);
        }

        public static void LogError(object message)
        {
            Application.Log(message == null ? "Null" : message.ToString(), "", LogType.Error);
        }

        public static void LogException(Exception exception)
        {
            Application.Log(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
        }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;
        private static string loadedFrom;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); }
        }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (values == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = File.Exists(loadedFrom) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(loadedFrom)) : null;
                    values = values ?? new Dictionary<string, object>();
                }
                return values;
            }
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out object v) && v is long l ? (int)l : v is int i ? i : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = (long)value;
            // Writes the whole file on every set, as SetString does too. Unity keeps changes in
            // memory until Save or a normal quit.
            Save();
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            Save();
        }

        public static void Save()
        {
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; private set; }

        public int height { get; private set; }
    }

    public enum SpriteMeshType
    {
        FullRect,
        Tight
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }

        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight)
        {
            return new Sprite { texture = texture, rect = rect, name = texture == null ? "sprite" : texture.name };
        }

        /// <summary>Not Unity API: a sprite with no art, known by its name.</summary>
        public static Sprite Named(string name)
        {
            return new Sprite { name = name, rect = new Rect(0, 0, 1, 1) };
        }
    }

    public static class Resources
    {
        private static string Root
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        public static Object Load(string path)
        {
            string dir = Path.GetDirectoryName(Path.Combine(Root, path));
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            return file == null ? null : FromFile(file, path);
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir))
            {
                return new T[0];
            }
            // Reads only files directly in the folder, in ordinal name order. Unity's LoadAll also
            // takes assets in subfolders.
            return Directory.GetFiles(dir).OrderBy(f => Path.GetFileName(f), StringComparer.Ordinal)
                .Select(f => FromFile(f, path + "/" + Path.GetFileNameWithoutExtension(f)) as T)
                .Where(x => x != null).ToArray();
        }

        private static Object FromFile(string file, string path)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            if (ext == ".png")
            {
                // Every .png becomes a Sprite with no art, so Load<Texture2D> of it gives null
                // here, where Unity can give the texture.
                return Sprite.Named(path);
            }
            if (ext == ".xml" || ext == ".txt" || ext == ".json")
            {
                return new TextAsset { name = Path.GetFileNameWithoutExtension(file), text = File.ReadAllText(file) };
            }
            return null;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            T instance = (T)Activator.CreateInstance(typeof(T), true);
            Engine.Call(instance, "Awake");
            return instance;
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            // Newtonsoft.Json also fills public properties and matches names without regard to
            // case. Unity's JsonUtility fills only the fields Unity serializes, by exact name.
            return JsonConvert.DeserializeObject<T>(json);
        }
    }

    /// <summary>
    /// A GET request, done for real by HttpClient (which honours http_proxy). Frames run faster
    /// than the clock here, so asking whether it is done waits for the answer: a request takes one
    /// frame of game time.
    /// </summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private readonly Task<string> request;
        private readonly int startFrame = Time.frameCount;

        public WWW(string url)
        {
            request = client.GetStringAsync(url);
        }

        /// <summary>Never in the frame that starts the request; from the next one on, waits for the answer.</summary>
        public bool isDone
        {
            get
            {
                if (Time.frameCount == startFrame)
                {
                    return false;
                }
                ((IAsyncResult)request).AsyncWaitHandle.WaitOne();
                return true;
            }
        }

        public override bool keepWaiting
        {
            get { return !isDone; }
        }

        public string text
        {
            get { return request.IsCompletedSuccessfully ? request.Result : ""; }
        }

        public void Dispose()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type m_Type;

        public RequireComponent(Type type)
        {
            m_Type = type;
        }
    }

    /// <summary>Stands in for the game's Android activity: each call is logged.</summary>
    public class AndroidJavaObject : IDisposable
    {
        protected readonly string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
        }

        public void Call(string methodName, params object[] args)
        {
            Debug.Log("Android: " + className + "." + methodName + "(" + string.Join(", ", args) + ")");
        }

        public T Call<T>(string methodName, params object[] args)
        {
            Call(methodName, args);
            // Always default(T), which is null for reference types. Unity returns what the Java
            // method returns.
            return default(T);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Call(methodName, args);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            Call(methodName, args);
            return default(T);
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
