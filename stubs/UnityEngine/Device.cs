// Stand-in for Unity's device and application services (UnityEngine, UnityEngine.SceneManagement,
// UnityEngine.Events): Time, Input, GUI, Screen, Camera, Application, PlayerPrefs, JsonUtility,
// Debug, the inspector attributes, SceneManager and UnityEvent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1f;
        internal static double timeD;
        public static float deltaTime { get; private set; }
        public static float time => (float)timeD;
        public static int frameCount { get; private set; }
        internal static float frameLength => 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);

        internal static void Reset() { timeD = 0; deltaTime = 0; frameCount = 0; timeScale = 1f; }
        internal static void Advance()
        {
            frameCount++;
            // Each frame lasts exactly 1/targetFrameRate seconds (1/60 when unset), times
            // timeScale; Unity measures the real time between frames.
            deltaTime = frameLength * timeScale;
            timeD += deltaTime;
        }
    }

    public static class Input
    {
        internal static bool held, down, up;
        public static Vector3 mousePosition { get; internal set; }
        /// <summary>
        /// Only button 0 exists here, so other buttons always read false; Unity reads the real
        /// mouse buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        public static bool GetMouseButton(int button) => button == 0 && held;
        internal static void Reset() { held = down = up = false; mousePosition = Vector3.zero; }
    }

    public static class GUI
    {
        /// <summary>True in the frame in which the device clicks the button with this label.</summary>
        public static bool Button(Rect position, string text) => text == Engine.guiClick;
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is fixed at 540 by 960 here; Unity reports the real screen or window size.
        /// </summary>
        public static int width => 540;
        public static int height => 960;
    }

    /// <summary>A perspective camera looking along +z.</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));

        /// <summary>The point at depth z along the view; a negative z mirrors it through the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float halfHeight = (float)Math.Tan(fieldOfView * Math.PI / 360) * p.z;
            float halfWidth = halfHeight * Screen.width / Screen.height;
            return transform.position + new Vector3((p.x / Screen.width * 2 - 1) * halfWidth, (p.y / Screen.height * 2 - 1) * halfHeight, p.z);
        }
    }

    public enum SystemLanguage { English }

    public static class Application
    {
        public static int targetFrameRate = -1;
        public static string persistentDataPath { get; internal set; } = ".";
        /// <summary>
        /// Always English here; Unity gives the device's language.
        /// </summary>
        public static SystemLanguage systemLanguage => SystemLanguage.English;
    }

    /// <summary>Kept in playerprefs.json in persistentDataPath, written on Save and when the game quits.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values = new Dictionary<string, object>();
        static string file;

        internal static void Open(string folder)
        {
            file = Path.Combine(folder, "playerprefs.json");
            values = File.Exists(file) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(file)) : new Dictionary<string, object>();
        }

        public static bool HasKey(string key) => values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out object v) && v is long or int ? Convert.ToInt32(v) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) { values[key] = value; }
        public static void SetString(string key, string value) { values[key] = value; }
        public static void Save() { if (file != null) File.WriteAllText(file, JsonConvert.SerializeObject(values)); }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Newtonsoft writes public fields and public properties, while Unity's JsonUtility writes
        /// only serialized fields (public or [SerializeField]) and no properties.
        /// </summary>
        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj);

        /// <summary>JSON that can't be read throws ArgumentException, as Unity's does.</summary>
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            try { JsonConvert.PopulateObject(json, objectToOverwrite); }
            catch (JsonException e) { throw new ArgumentException(e.Message, e); }
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TextAreaAttribute : Attribute { public TextAreaAttribute(int minLines, int maxLines) { } }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene { public string name; }

    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.QueueLoad(sceneName);
        /// <summary>
        /// The scene loads at once here; Unity's LoadScene finishes loading in the next frame.
        /// </summary>
        public static void LoadScene(string sceneName) => Engine.Load(sceneName);
        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke() { listeners.ForEach(l => l()); }
    }
}
