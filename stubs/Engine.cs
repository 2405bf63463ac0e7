// Stand-in for Unity's services: Debug, Application, Screen, PlayerPrefs, Resources, Input,
// SceneManager, Cursor, QualitySettings. Plain code, not Unity's; the host sets what a player
// would (keys held, a pad plugged in, the data folder, the scenes folder).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>Where the game's log lines go; the host prints them.</summary>
        public static Action<string> Sink = s => { };
        public static void Log(object message) => Sink(message?.ToString() ?? "Null");
        /// <summary>
        /// Warnings and errors reach the same sink as plain lines with no mark of their level,
        /// unlike Unity's console.
        /// </summary>
        public static void LogWarning(object message) => Sink(message?.ToString() ?? "Null");
        public static void LogError(object message) => Sink(message?.ToString() ?? "Null");
        public static void LogException(Exception e) => Sink(e.ToString());
        /// <summary>
        /// Draws nothing here, unlike Unity, which draws the line in the editor's Scene view.
        /// </summary>
        public static void DrawLine(Vector3 a, Vector3 b, Color c = default, float d = 0) { }
    }

    public static class Application
    {
        /// <summary>
        /// A settable field that starts at the working directory, whereas Unity's is a read-only
        /// path to the game's data folder.
        /// </summary>
        public static string dataPath = Directory.GetCurrentDirectory();
        public static string streamingAssetsPath => Path.Combine(Prefabs.AssetsRoot, "StreamingAssets");
        public static bool isEditor;
        public static int targetFrameRate = -1;
        public static bool quitRequested;
        public static readonly List<string> openedUrls = new List<string>();
        public static void Quit() { quitRequested = true; World.QuitApplication(); }
        /// <summary>
        /// Only records the URL, while Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => openedUrls.Add(url);
        internal static void Reset() { quitRequested = false; openedUrls.Clear(); }
    }

    public static class QualitySettings { public static int vSyncCount; }
    public static class AudioListener { public static float volume = 1f; }

    public enum CursorMode { Auto, ForceSoftware }
    public static class Cursor
    {
        public static Texture2D current;
        public static bool visible = true;
        /// <summary>
        /// Only keeps the texture and ignores the hotspot and mode, while Unity changes the cursor
        /// shown.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode mode) => current = texture;
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed list, whereas Unity's lists the modes the monitor supports.
        /// </summary>
        public static Resolution[] resolutions =
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
        };
        public static Resolution currentResolution = resolutions[2];
        public static int width = 1920, height = 1080;
        public static bool fullScreen = true;
        /// <summary>
        /// Ignores the refresh rate and changes the size at once, while Unity applies the switch
        /// when the frame ends.
        /// </summary>
        public static void SetResolution(int w, int h, bool full, int rate = 0)
        {
            width = w; height = h; fullScreen = full;
        }
    }

    /// <summary>Kept in the file "PlayerPrefs" under Application.dataPath, one "key\ttype\tvalue" line each.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string loadedFrom;
        static string File => Path.Combine(Application.dataPath, "PlayerPrefs");

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null && loadedFrom == File) return values;
                values = new Dictionary<string, object>();
                loadedFrom = File;
                if (System.IO.File.Exists(File))
                    foreach (string line in System.IO.File.ReadAllLines(File))
                    {
                        string[] p = line.Split('\t');
                        if (p.Length < 3) continue;
                        values[p[0]] = p[1] == "i" ? int.Parse(p[2]) : p[1] == "f" ? float.Parse(p[2], System.Globalization.CultureInfo.InvariantCulture) : (object)p[2];
                    }
                return values;
            }
        }
        static void Set(string key, object v)
        {
            Values[key] = v;
            Directory.CreateDirectory(Application.dataPath);
            System.IO.File.WriteAllLines(File, values.Select(p => p.Key + "\t" + (p.Value is int ? "i" : p.Value is float ? "f" : "s") + "\t"
                + (p.Value is float f ? f.ToString("R", System.Globalization.CultureInfo.InvariantCulture) : p.Value.ToString())));
        }
        public static int GetInt(string key, int d = 0) => Values.TryGetValue(key, out object v) && v is int i ? i : d;
        public static float GetFloat(string key, float d = 0) => Values.TryGetValue(key, out object v) && v is float f ? f : d;
        public static string GetString(string key, string d = "") => Values.TryGetValue(key, out object v) && v is string s ? s : d;
        public static void SetInt(string key, int v) => Set(key, v);
        public static void SetFloat(string key, float v) => Set(key, v);
        public static bool HasKey(string key) => Values.ContainsKey(key);
        /// <summary>
        /// Empty because every Set writes the file at once, whereas Unity writes its preferences on
        /// Save or on quitting.
        /// </summary>
        public static void Save() { }
        internal static void Reload() => values = null;
    }

    public static class Resources
    {
        static readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();
        /// <summary>A prefab under Assets/Resources as an asset (never run); a blank Sprite for a Sprite, one asset a path
        /// (none for a folder's path).</summary>
        public static Object Load(string path) => Prefabs.LoadAsset(path);
        public static Object Load(string path, Type type)
        {
            // Any Sprite path gives a blank sprite, the same one each time for the same path,
            // where Unity gives null for an asset it cannot find.
            if (type == typeof(Sprite)) return path.EndsWith("/") ? null : sprites.TryGetValue(path, out Sprite s) ? s : sprites[path] = new Sprite { name = path };
            if (type == typeof(Texture2D)) return new Texture2D { name = path };
            Object o = Prefabs.LoadAsset(path);
            return type == typeof(GameObject) || o == null ? o : ((GameObject)o).GetComponent(type);
        }
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), before = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>();
        static HashSet<KeyCode> now = new HashSet<KeyCode>(), last = new HashSet<KeyCode>();

        /// <summary>The host holds or lets go of a key; Press is down for one frame even if let go before it.</summary>
        public static void Hold(KeyCode k) => held.Add(k);
        public static void Release(KeyCode k) => held.Remove(k);
        public static void Press(KeyCode k) => pressed.Add(k);
        internal static void BeginFrame()
        {
            last = now;
            now = new HashSet<KeyCode>(held);
            now.UnionWith(pressed);
            pressed.Clear();
        }
        internal static void Reset() { held.Clear(); pressed.Clear(); now.Clear(); last.Clear(); pad = ""; }

        public static bool GetKey(KeyCode k) => now.Contains(k);
        public static bool GetKeyDown(KeyCode k) => now.Contains(k) && !last.Contains(k);
        public static bool GetKeyUp(KeyCode k) => !now.Contains(k) && last.Contains(k);
        public static bool GetKey(string name) => GetKey(KeyFromName(name));
        public static bool GetKeyDown(string name) => GetKeyDown(KeyFromName(name));
        public static bool GetKeyUp(string name) => GetKeyUp(KeyFromName(name));
        public static bool anyKeyDown => now.Any(k => !last.Contains(k));
        public static bool GetMouseButton(int b) => GetKey(KeyCode.Mouse0 + b);
        /// <summary>The plugged-in pad's name, set by the host; empty: none. Its buttons are KeyCodes (Joystick1Button0...).</summary>
        public static string pad = "";
        public static string[] GetJoystickNames() => pad == "" ? new string[0] : new[] { pad };

        /// <summary>The keyboard's axes: arrows give -1, 0 or 1; a pad's sticks are not stood in.</summary>
        public static float GetAxis(string axis) =>
            axis == "Horizontal" ? (GetKey(KeyCode.RightArrow) ? 1 : 0) - (GetKey(KeyCode.LeftArrow) ? 1 : 0)
            : axis == "Vertical" ? (GetKey(KeyCode.UpArrow) ? 1 : 0) - (GetKey(KeyCode.DownArrow) ? 1 : 0) : 0f;

        /// <summary>Unity's key names: "a", "1", "space", "`", "\\", "left shift", "up", "[1]"...</summary>
        public static KeyCode KeyFromName(string name)
        {
            if (name.Length == 1 && name[0] < 128)
            {
                char c = char.ToLowerInvariant(name[0]);
                if (c >= 'a' && c <= 'z' || c >= '0' && c <= '9' || "`\\[];',./-= ".Contains(c)) return (KeyCode)c;
            }
            switch (name)
            {
                case "space": return KeyCode.Space;
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
                case "return": case "enter": return KeyCode.Return;
                case "escape": return KeyCode.Escape;
                case "left shift": return KeyCode.LeftShift;
                case "right shift": return KeyCode.RightShift;
                case "tab": return KeyCode.Tab;
                case "backspace": return KeyCode.Backspace;
            }
            if (name.Length == 3 && name[0] == '[' && char.IsDigit(name[1])) return KeyCode.Keypad0 + (name[1] - '0');
            return Enum.TryParse(name, true, out KeyCode k) ? k : throw new ArgumentException("Input Key named: " + name + " is unknown");
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        public bool IsValid() => name != null;
        public override string ToString() => "UnityEngine.SceneManagement.Scene";
    }

    public static class SceneManager
    {
        /// <summary>The folder of scene files (name.json) that the host names.</summary>
        public static string ScenesFolder;
        public static Action<string> Loaded = s => { };
        static string active = "";
        static int loads;
        static string pending;
        static AsyncOperation pendingOp;

        /// <summary>
        /// buildIndex counts the loads so far, not the scene's place in the build list as in Unity.
        /// </summary>
        public static Scene GetActiveScene() => new Scene { name = active, buildIndex = loads };
        public static Scene GetSceneByName(string name) => name == active ? GetActiveScene() : default;

        /// <summary>Like Unity, the load happens at the end of the frame in which it was asked for.</summary>
        public static void LoadScene(string name) { pending = name; }
        /// <summary>
        /// The operation is done with the end-of-frame load, not loaded over several frames as in
        /// Unity.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string name) { pending = name; return pendingOp = new AsyncOperation(); }

        internal static void LoadPending()
        {
            if (pending == null) return;
            string name = pending;
            pending = null;
            LoadNow(name);
            if (pendingOp != null) { pendingOp.isDone = true; pendingOp = null; }
        }

        /// <summary>Ends the old scene's objects, builds the new scene's, then tells every active script (OnLevelWasLoaded).</summary>
        public static void LoadNow(string name)
        {
            World.ClearScene();
            active = name;
            loads++;
            Time.levelLoadTime = Time.time;
            Prefabs.LoadScene(ScenesFolder, name);
            Loaded(name);
            // OnLevelWasLoaded gets the load count here, where Unity passes the scene's build
            // index.
            foreach (MonoBehaviour mb in World.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList())
                if (mb && mb.enabled) World.Call(mb, "OnLevelWasLoaded", new object[] { loads });
        }
        internal static void Reset() { active = ""; loads = 0; pending = null; pendingOp = null; }
    }
}
