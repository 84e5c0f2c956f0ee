// Stand-in for the Unity engine: application, input, player prefs, assets and the components
// the scripts keep state in (animator, audio, particles, renderers). Nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { WindowsEditor = 7, Android = 11, LinuxPlayer = 13 }

    public static class Application
    {
        internal static bool sQuitRequested;
        /// <summary>
        /// This is always Android in this stub; in Unity it is the platform the player actually
        /// runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        public static string persistentDataPath
        {
            get
            {
                // The folder comes from an environment variable or the user's home and is created
                // on every read; in Unity the platform fixes it for each application.
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".wordgame");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void Quit()
        {
            // This only sets a flag and the program goes on; in Unity, Quit ends the player
            // outside the editor.
            sQuitRequested = true;
        }

        public static bool isQuitRequested { get { return sQuitRequested; } }

        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
    }

    public enum KeyCode { None = 0, Escape = 27 }

    public static class Input
    {
        static readonly HashSet<KeyCode> sDown = new HashSet<KeyCode>();
        public static bool GetKey(KeyCode key) { return sDown.Contains(key); }
        /// <summary>
        /// GetKey and GetKeyDown answer alike here, for keys pressed this frame. In Unity, GetKey
        /// stays true while a key is held and GetKeyDown only in the frame it went down.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) { return sDown.Contains(key); }

        // Host side: the key is down during the next frame.
        public static void PressKey(KeyCode key) { sDown.Add(key); }
        internal static void EndFrame() { sDown.Clear(); }
    }

    // Values kept in a file under Application.persistentDataPath, written on every change.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> sValues;
        static string sPath;

        static Dictionary<string, string> Values
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "playerprefs.json");
                if (sValues == null || sPath != path)
                {
                    sPath = path;
                    sValues = File.Exists(path)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))
                        : new Dictionary<string, string>();
                }
                return sValues;
            }
        }

        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out string v) ? v : defaultValue; }
        /// <summary>
        /// Values are kept as strings, so GetInt reads a number stored with SetString; Unity keeps
        /// the types apart and returns the default then.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0) { return int.TryParse(GetString(key, null), out int v) ? v : defaultValue; }
        public static void SetString(string key, string value) { Values[key] = value ?? string.Empty; Save(); }
        public static void SetInt(string key, int value) { SetString(key, value.ToString()); }
        public static void Save() { File.WriteAllText(sPath ?? Path.Combine(Application.persistentDataPath, "playerprefs.json"), JsonSerializer.Serialize(Values)); }

        // Host side: forget what was read, so that the next read comes from the file (a restart).
        public static void Reload() { sValues = null; }
    }

    public class TextAsset : Object
    {
        readonly byte[] mBytes;
        public TextAsset(string text) { mBytes = Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes, string name) { mBytes = bytes; this.name = name; }
        public string text { get { return Encoding.UTF8.GetString(mBytes); } }
        public byte[] bytes { get { return mBytes; } }
    }

    public class Texture2D : Object
    {
        public int width { get; }
        public int height { get; }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public enum SpriteMeshType { FullRect = 0, Tight = 1 }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Vector4 border { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight, Vector4 border = default(Vector4))
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, border = border };
        }
    }

    public class Material : Object { }

    public class AudioClip : Object { }

    public class Renderer : Component
    {
        public int sortingOrder;
        public bool enabled = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class Canvas : Behaviour
    {
        public bool overrideSorting;
        public int sortingOrder;
        public Camera worldCamera;
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }
    }

    public struct AnimatorClipInfo
    {
        public string clipName;
    }

    // Keeps the parameters it was given and the state it was told to play. Animation events stand in
    // for those of the clips: AddEvent(name, time, method) calls method, time seconds after the state
    // or trigger of that name starts (the empty name: when the object is enabled), on the first
    // object upwards from the animator that has it.
    public class Animator : MonoBehaviour
    {
        readonly Dictionary<string, object> mParameters = new Dictionary<string, object>();
        List<KeyValuePair<string, KeyValuePair<float, string>>> mEvents = new List<KeyValuePair<string, KeyValuePair<float, string>>>();
        public float speed = 1f;
        public string currentState { get; private set; } = string.Empty;
        public string lastTrigger { get; private set; } = string.Empty;

        public void AddEvent(string stateOrTrigger, float time, string methodName)
        {
            mEvents.Add(new KeyValuePair<string, KeyValuePair<float, string>>(stateOrTrigger, new KeyValuePair<float, string>(time, methodName)));
        }

        void Fire(string name)
        {
            foreach (var e in mEvents)
            {
                if (e.Key != name) continue;
                string method = e.Value.Value;
                PlayerLoop.Schedule(e.Value.Key, () =>
                {
                    if (!IsAlive(this) || !gameObject.activeInHierarchy) return;
                    for (Transform t = transform; t != null; t = t.parent)
                        foreach (MonoBehaviour mb in t.GetComponents<MonoBehaviour>())
                            if (Component.FindMethod(mb.GetType(), method, 0) != null) { t.gameObject.SendMessage(method); return; }
                });
            }
        }

        void OnEnable() { Fire(string.Empty); }

        public void SetTrigger(string name) { lastTrigger = name; mParameters[name] = true; Fire(name); }
        public void SetBool(string name, bool value) { mParameters[name] = value; if (value) Fire(name); }
        public bool GetBool(string name) { return mParameters.TryGetValue(name, out object v) && v is bool b && b; }
        public void SetInteger(string name, int value) { mParameters[name] = value; }
        public int GetInteger(string name) { return mParameters.TryGetValue(name, out object v) && v is int i ? i : 0; }
        public void SetFloat(string name, float value) { mParameters[name] = value; }
        public void Play(string stateName) { currentState = stateName; Fire(stateName); }
        /// <summary>
        /// The state name serves as the clip name here; Unity returns the clips actually playing,
        /// under their clip names.
        /// </summary>
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) { return new[] { new AnimatorClipInfo { clipName = currentState } }; }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Pause() { isPlaying = false; }
        public void Stop() { isPlaying = false; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop even for a clip that does not loop, and PlayOneShot
        /// plays nothing; in Unity a finished clip clears isPlaying.
        /// </summary>
        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip c) { }
    }

    // Resources/ next to the build output; GameObject paths resolve through the prefabs the scene registers.
    public static class Resources
    {
        static readonly Dictionary<string, GameObject> sPrefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<string, Object> sCache = new Dictionary<string, Object>();
        static readonly string[] TEXT = { ".txt", ".json", ".xml", ".bytes", ".csv" };
        static readonly string[] IMAGE = { ".png", ".jpg" };
        static readonly string[] SOUND = { ".mp3", ".ogg", ".wav" };

        public static string folder = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static void RegisterPrefab(string path, GameObject prefab) { sPrefabs[path] = prefab; }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type type)
        {
            if (sPrefabs.TryGetValue(path, out GameObject prefab) && prefab && type.IsAssignableFrom(typeof(GameObject))) return prefab;
            string key = path + "|" + type.Name;
            if (sCache.TryGetValue(key, out Object cached)) return cached;
            Object result = null;
            foreach (string file in Directory.Exists(Path.GetDirectoryName(Path.Combine(folder, path)))
                         ? Directory.GetFiles(Path.GetDirectoryName(Path.Combine(folder, path)), Path.GetFileName(path) + ".*")
                         : new string[0])
            {
                string ext = Path.GetExtension(file).ToLowerInvariant();
                if (Array.IndexOf(TEXT, ext) >= 0 && type.IsAssignableFrom(typeof(TextAsset)))
                    result = new TextAsset(File.ReadAllBytes(file), Path.GetFileName(path));
                else if (Array.IndexOf(IMAGE, ext) >= 0 && type.IsAssignableFrom(typeof(Sprite)))
                    result = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
                else if (Array.IndexOf(SOUND, ext) >= 0 && type.IsAssignableFrom(typeof(AudioClip)))
                    result = new AudioClip();
                if (result != null) { result.name = Path.GetFileName(path); break; }
            }
            sCache[key] = result;
            return result;
        }
    }

    // A bundle file lists, a line each, "assetName=prefab path" of prefabs the scene registered.
    public class AssetBundle : Object
    {
        readonly Dictionary<string, string> mAssets = new Dictionary<string, string>();

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) return null;
            AssetBundle bundle = new AssetBundle();
            foreach (string line in File.ReadAllLines(path))
            {
                int eq = line.IndexOf('=');
                if (eq > 0) bundle.mAssets[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
            return bundle;
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return mAssets.TryGetValue(name, out string path) ? Resources.Load<T>(path) : null;
        }

        /// <summary>
        /// This does nothing here; Unity frees the bundle and, with true, the objects loaded from
        /// it.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    // Serves file: URLs and the stand-in CDN (the host "cdn.invalid", read from WWW.cdnFolder);
    // anything else fails as on a phone without network.
    public class WWW
    {
        public static string cdnFolder = Path.Combine(AppContext.BaseDirectory, "cdn");
        const string CDN = "://cdn.invalid/";

        public string url { get; }
        public byte[] bytes { get; } = new byte[0];
        public string error { get; }
        /// <summary>
        /// The request finishes inside the constructor, so isDone is always true; Unity's WWW
        /// downloads in the background and isDone is false until the download ends.
        /// </summary>
        public bool isDone { get { return true; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        public WWW(string url)
        {
            this.url = url;
            string path = null;
            if (url.StartsWith("file://")) path = new Uri(url).LocalPath;
            else if (url.Contains(CDN)) path = Path.Combine(cdnFolder, url.Substring(url.IndexOf(CDN) + CDN.Length));
            if (path != null && File.Exists(path)) bytes = File.ReadAllBytes(path);
            else error = path == null ? "Unable to resolve host" : "404 Not Found";
        }
    }
}
