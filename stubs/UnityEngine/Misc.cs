// Stand-in for the Unity engine: Debug, Application, Screen, Cursor, Random, PlayerPrefs, attributes,
// assets (Sprite, Texture2D, Material, AudioClip), leaf components (renderers, TextMesh, Light, audio,
// Animator), TouchScreenKeyboard, Gizmos and UnityEngine.AI (a flat NavMesh).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, Str(message));
        public static void LogWarning(object message) => Write(LogType.Warning, Str(message));
        public static void LogError(object message) => Write(LogType.Error, Str(message));
        public static void LogException(Exception e) =>
            Write(LogType.Exception, e.GetType().Name + ": " + e.Message, e.StackTrace ?? "");
        static string Str(object m) => m == null ? "Null" : m.ToString();
        static void Write(LogType type, string text, string stack = null)
        {
            // Messages go to standard output, prefixed with their log type except for plain Log
            // calls, instead of to Unity's console and player log.
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text + (stack != null ? "\n" + stack : ""));
        }
    }

    public static class Application
    {
        static string dataPath = Path.Combine(Path.GetTempPath(), "TankMaze");
        /// <summary>
        /// Unity's persistentDataPath is read-only and points at a per-application folder; here it
        /// is a folder under the system temp path, created on each read, and it can be reassigned.
        /// </summary>
        public static string persistentDataPath
        {
            get { try { Directory.CreateDirectory(dataPath); } catch (IOException) { } return dataPath; }
            set => dataPath = value;
        }
        /// <summary>Tests: every URL the game handed to the browser.</summary>
        public static readonly List<string> OpenedURLs = new List<string>();
        /// <summary>Tests: set once the game called Quit().</summary>
        public static bool IsQuitting;
        public static void OpenURL(string url) { lock (OpenedURLs) OpenedURLs.Add(url); Debug.Log("Application.OpenURL " + url); }
        /// <summary>
        /// Quit here only sets IsQuitting and at once sends OnApplicationQuit to the behaviours it
        /// finds, and the process keeps running, while a Unity player exits.
        /// </summary>
        public static void Quit()
        {
            IsQuitting = true;
            Debug.Log("Application.Quit");
            foreach (MonoBehaviour b in Object.FindObjectsOfType<MonoBehaviour>()) EngineLoop.Send(b, "OnApplicationQuit");
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080 in this stub, while Unity reports the actual screen or window
        /// size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public enum CursorLockMode { None, Locked, Confined }
    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public static class Random
    {
        static System.Random rng = new System.Random();
        static readonly object gate = new object();
        public static void InitState(int seed) { lock (gate) rng = new System.Random(seed); }
        /// <summary>Integer range: min inclusive, max exclusive (min if max &lt;= min).</summary>
        public static int Range(int min, int max)
        {
            if (max <= min) return min;
            lock (gate) return (int)(min + (long)(rng.NextDouble() * ((long)max - min)));
        }
        /// <summary>Float range: both ends inclusive.</summary>
        public static float Range(float min, float max) => min + (max - min) * value;
        public static float value { get { lock (gate) return (float)(rng.Next() / (double)(int.MaxValue - 1)); } }
        public static Vector3 insideUnitSphere
        {
            get { while (true) { var v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); if (v.sqrMagnitude <= 1) return v; } }
        }
    }

    /// <summary>Kept in memory and written through to playerprefs.txt in Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        static string loadedFrom;
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.txt");
        static Dictionary<string, object> Data
        {
            get
            {
                string path = FilePath;
                if (loadedFrom == path) return values;
                values.Clear(); loadedFrom = path;
                if (File.Exists(path))
                    foreach (var line in File.ReadAllLines(path))
                    {
                        var p = line.Split('\t');
                        if (p.Length != 3) continue;
                        string k = Unescape(p[1]), v = Unescape(p[2]);
                        values[k] = p[0] == "i" ? int.Parse(v) : p[0] == "f" ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : (object)v;
                    }
                return values;
            }
        }
        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string Unescape(string s)
        {
            var b = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length) { c = s[++i]; c = c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c; }
                b.Append(c);
            }
            return b.ToString();
        }
        static T Get<T>(string key, T def) { lock (values) return Data.TryGetValue(key, out var v) && v is T t ? t : def; }
        /// <summary>
        /// Every set rewrites the whole file at once, while Unity keeps changes in memory until
        /// Save or a normal quit.
        /// </summary>
        static void Set(string key, object v) { lock (values) { Data[key] = v; Save(); } }
        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static void Save()
        {
            lock (values)
            {
                var b = new StringBuilder();
                foreach (var kv in Data)
                    b.Append(kv.Value is int ? "i" : kv.Value is float ? "f" : "s").Append('\t').Append(Escape(kv.Key)).Append('\t')
                     .Append(Escape(kv.Value is float f ? f.ToString("R", System.Globalization.CultureInfo.InvariantCulture) : kv.Value.ToString())).Append('\n');
                File.WriteAllText(FilePath, b.ToString());
            }
        }
    }

    // Attributes (markers only, except SerializeField which the engine's copy reads).
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }

    // Assets.
    public class Texture : Object
    {
        protected int w, h;
        public int width => w;
        public int height => h;
    }
    public class Texture2D : Texture { public Texture2D(int width, int height) { w = width; h = height; } }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        /// <summary>
        /// Rect and pivot are ignored here, so the sprite keeps only the texture and its name.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, name = texture != null ? texture.name : "" };
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;
        public int renderQueue = 2000;
        public Material() { }
        public Material(Material source) { color = source.color; mainTexture = source.mainTexture; renderQueue = source.renderQueue; name = source.name; }
    }

    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? samples / (float)frequency : 0;
        /// <summary>
        /// Channels and stream are ignored, and the clip holds no sample data, unlike a Unity clip.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
    }

    // Leaf components.
    public class Renderer : Component
    {
        /// <summary>Like Unity: the first read of material makes this renderer its own copy of the shared one.</summary>
        public Material sharedMaterial;
        Material own;
        public Material material
        {
            get
            {
                if (own == null) sharedMaterial = own = sharedMaterial != null ? new Material(sharedMaterial) : new Material();
                return own;
            }
        }
    }
    public class MeshRenderer : Renderer { }

    public class TextMesh : Component
    {
        public string text = "";
    }

    public enum LightShadows { None, Hard, Soft }
    public class Light : Behaviour { public LightShadows shadows; }

    public class AudioListener : Behaviour { public static float volume { get; set; } = 1; }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        [SerializeField] bool playing;
        [SerializeField] float startedAt;
        /// <summary>Playing from Play() until Stop() or the clip's length has passed.</summary>
        public bool isPlaying => playing && (clip == null || Time.time - startedAt < clip.length);
        public void Play() { playing = true; startedAt = Time.time; }
        public void Stop() => playing = false;
    }

    public class Animator : Behaviour
    {
        /// <summary>Host: the triggers set, in order.</summary>
        public List<string> Triggers = new List<string>();
        public void SetTrigger(string name) => Triggers.Add(name);
    }

    public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }
    /// <summary>No on-screen keyboard here: an opened keyboard is at once done and canceled.</summary>
    public class TouchScreenKeyboard
    {
        public string text;
        public bool done => true;
        public bool wasCanceled => true;
        TouchScreenKeyboard(string t) { text = t; }
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default) => new TouchScreenKeyboard(text);
    }

    public static class Gizmos
    {
        /// <summary>
        /// Draws nothing here, while Unity draws the wire sphere in the Scene view.
        /// </summary>
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}

namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public bool hit { get; set; }
    }

    /// <summary>A flat navmesh: the ground plane y = 0 everywhere.</summary>
    public static class NavMesh
    {
        public const int AllAreas = -1;
        /// <summary>
        /// The areaMask is ignored, and only the vertical distance to the plane is checked against
        /// maxDistance.
        /// </summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            float d = Math.Abs(sourcePosition.y);
            hit = d <= maxDistance ? new NavMeshHit { position = new Vector3(sourcePosition.x, 0, sourcePosition.z), hit = true } : default;
            return hit.hit;
        }
    }

    public class NavMeshObstacle : Behaviour
    {
        public bool carving;
    }
}
