// Stand-in for the Unity engine's value types, static services and built-in components
// (Vector3, Color, Time, Input, PlayerPrefs, Application, Debug, Camera, Collider, AudioSource, ...).
using System;
using System.Collections.Generic;
using System.IO;
using LitJson;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public Vector3(float x, float y) { this.x = x; this.y = y; z = 0; }
        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static bool operator ==(Vector3 a, Vector3 b) { return a.x == b.x && a.y == b.y && a.z == b.z; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
        public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
        public override bool Equals(object o) { return o is Vector3 && this == (Vector3)o; }
        public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() ^ z.GetHashCode(); }
        public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
    }

    public struct Vector4
    {
        public float x, y, z, w;
        public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) : this(r, g, b, 1f) { }
        public static Color white { get { return new Color(1, 1, 1, 1); } }
    }

    public static class Mathf
    {
        public static float Abs(float f) { return Math.Abs(f); }
        public static int Abs(int n) { return Math.Abs(n); }
    }

    public static class Random
    {
        private static System.Random s_random = new System.Random();
        public static int Range(int min, int max) { return max <= min ? min : s_random.Next(min, max); }
        /// <summary>
        /// Unity's float Range includes max; here NextDouble never reaches 1, so max itself is
        /// never returned.
        /// </summary>
        public static float Range(float min, float max) { return min + (float)s_random.NextDouble() * (max - min); }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeScale = 1.0f;

        /// <summary>
        /// Only the engine's stepping moves these clocks, so realtimeSinceStartup grows by the
        /// unscaled step rather than by wall time as in Unity. With timeScale 0.5, a step of 0.1
        /// gives deltaTime 0.05 while realtimeSinceStartup grows by 0.1.
        /// </summary>
        internal static void Advance(float step)
        {
            deltaTime = step * timeScale;
            time += deltaTime;
            realtimeSinceStartup += step;
        }

        internal static void Reset()
        {
            time = 0;
            deltaTime = 0;
            realtimeSinceStartup = 0;
            timeScale = 1.0f;
        }
    }

    public enum KeyCode
    {
        None,
        Escape,
        Mouse0,
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) { return Engine.s_setKeys.Contains(key); }
        public static bool anyKeyDown { get { return Engine.s_bAnyKey; } }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int sleepTimeout = SleepTimeout.SystemSetting;
        public static int width = 960;
        public static int height = 640;
    }

    public enum RuntimePlatform
    {
        WindowsEditor,
        Android,
        IPhonePlayer,
        LinuxPlayer,
    }

    public class AsyncOperation
    {
        public bool isDone { get { return !Engine.SceneLoading; } }
    }

    public static class Application
    {
        public static string loadedLevelName = string.Empty;
        public static int loadedLevel;
        public static int targetFrameRate = -1;
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        /// <summary>
        /// This is a fixed value: Unity reports the platform actually running, while here it is
        /// always LinuxPlayer, and isEditor is always false.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        /// <summary>The player's data folder: PlayerPrefs and the device id live here.</summary>
        public static string persistentDataPath = Path.Combine(Directory.GetCurrentDirectory(), "PlayerData");

        public static AsyncOperation LoadLevelAsync(string name)
        {
            Engine.LoadScene(name);
            return new AsyncOperation();
        }

        public static void Quit()
        {
            Engine.Quit = true;
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                // Unity reads an identifier of the device; this stub makes a random GUID the first
                // time and keeps it in device_id inside persistentDataPath, so a new data folder
                // acts as a new device.
                Directory.CreateDirectory(Application.persistentDataPath);
                string file = Path.Combine(Application.persistentDataPath, "device_id");
                if (!File.Exists(file))
                    File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                return File.ReadAllText(file).Trim();
            }
        }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, JsonData> s_dictValues;
        private static string s_strFile;

        private static Dictionary<string, JsonData> Values
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                // The cache reloads whenever persistentDataPath changes, so a different data
                // folder reads its own file.
                if (s_dictValues == null || s_strFile != file)
                {
                    s_strFile = file;
                    s_dictValues = new Dictionary<string, JsonData>();
                    if (File.Exists(file))
                    {
                        JsonData data = JsonMapper.ToObject(File.ReadAllText(file));
                        foreach (string key in data.Keys)
                            s_dictValues[key] = data[key];
                    }
                }
                return s_dictValues;
            }
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        /// <summary>
        /// Each Set and DeleteKey writes the whole file at once, whereas Unity writes only on Save
        /// or quit.
        /// </summary>
        public static void SetString(string key, string value) { Values[key] = new JsonData(value); Save(); }
        public static void SetInt(string key, int value) { Values[key] = new JsonData(value); Save(); }
        public static void SetFloat(string key, float value) { Values[key] = new JsonData((double)value); Save(); }
        public static string GetString(string key) { return GetString(key, string.Empty); }
        public static string GetString(string key, string defaultValue) { JsonData v; return Values.TryGetValue(key, out v) ? v.ToString() : defaultValue; }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { JsonData v; return Values.TryGetValue(key, out v) && v.IsInt ? (int)v : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { JsonData v; return Values.TryGetValue(key, out v) && v.IsDouble ? (float)(double)v : defaultValue; }

        public static void Save()
        {
            JsonData data = new JsonData();
            data.SetJsonType(JsonType.Object);
            foreach (KeyValuePair<string, JsonData> pair in Values)
                data[pair.Key] = pair.Value;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(s_strFile, data.ToJson());
        }
    }

    public static class Debug
    {
        /// <summary>Where the log goes; the player collects it to print after each command.</summary>
        public static TextWriter Output = Console.Out;
        public static void Log(object message) { Output.WriteLine(message); }
        public static void LogWarning(object message) { Output.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Output.WriteLine("Error: " + message); }
        public static void LogException(Exception e) { Output.WriteLine("Exception: " + e); }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Enum)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    public class WaitForSeconds
    {
        internal float m_fSeconds;
        public WaitForSeconds(float seconds) { m_fSeconds = seconds; }
    }

    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4,
    }

    public class Camera : Behaviour
    {
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        public Vector3 center = Vector3.zero;
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1.0f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1.0f;
        public bool loop;
        private bool m_bPlaying;
        private bool m_bPaused;

        public bool isPlaying { get { return m_bPlaying && !m_bPaused && clip != null; } }
        public void Play() { m_bPlaying = true; m_bPaused = false; }
        /// <summary>
        /// The delay is ignored and playback starts at once, unlike Unity, which starts after delay
        /// seconds.
        /// </summary>
        public void PlayDelayed(float delay) { Play(); }
        public void Pause() { m_bPaused = true; }
        public void Stop() { m_bPlaying = false; m_bPaused = false; }
    }

    /// <summary>Android's Java bridge: only declared by the game, never called off Android.</summary>
    public class AndroidJavaObject
    {
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
    }
}
