// Stand-in for UnityEngine's static services: Application, Debug, Time, PlayerPrefs, Input, Resources,
// JsonUtility (handed on to Newtonsoft.Json) and the small value types that the scripts use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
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
        internal static string persistentDataPathValue;

        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        // Unity's player on Linux keeps its data under ~/.config/unity3d/<company>/<product>.
        public static string persistentDataPath
        {
            get
            {
                string path = persistentDataPathValue ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "DefaultCompany", "Client");
                Directory.CreateDirectory(path);
                return path;
            }
            set { persistentDataPathValue = value; }
        }

        // The system's browser is not here: the address is logged.
        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
        }

        internal static void Raise(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Write(message, LogType.Log);
        }

        public static void Log(object message, Object context)
        {
            Write(message, LogType.Log);
        }

        public static void LogWarning(object message)
        {
            Write(message, LogType.Warning);
        }

        public static void LogError(object message)
        {
            Write(message, LogType.Error);
        }

        public static void LogError(object message, Object context)
        {
            Write(message, LogType.Error);
        }

        public static void LogException(Exception exception)
        {
            Write(exception, LogType.Exception);
        }

        private static void Write(object message, LogType type)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.Raise(text, "", type);
        }
    }

    public static class Time
    {
        internal static Thread mainThread;
        private static float timeValue;

        // As in Unity, only the main thread may read it.
        public static float time
        {
            get
            {
                if (mainThread != null && Thread.CurrentThread != mainThread)
                {
                    throw new UnityException("get_time can only be called from the main thread.");
                }
                return timeValue;
            }
            internal set { timeValue = value; }
        }

        public static float deltaTime { get; internal set; }

        public static int frameCount { get; internal set; }
    }

    // Kept as JSON in a file in persistentDataPath.
    public static class PlayerPrefs
    {
        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.dat"); }
        }

        private static Dictionary<string, string> Load()
        {
            return File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
        }

        private static void Change(Action<Dictionary<string, string>> change)
        {
            Dictionary<string, string> prefs = Load();
            change(prefs);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(prefs));
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Load().TryGetValue(key, out string value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Change(p => p[key] = value);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Load().TryGetValue(key, out string value) ? int.Parse(value) : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Change(p => p[key] = value.ToString());
        }

        public static bool HasKey(string key)
        {
            return Load().ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Change(p => p.Remove(key));
        }

        public static void Save()
        {
        }
    }

    public enum KeyCode
    {
        None,
        Tab,
        Return,
        Escape
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key)
        {
            return UnityHost.Current.keysDown.Contains(key);
        }
    }

    public static class Resources
    {
        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation();
        }
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new NoDictionaryResolver() };

        public static T FromJson<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, settings);
        }

        public static string ToJson(object obj, bool prettyPrint = false)
        {
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
        }

        // Unity's serializer has no dictionaries: a dictionary is written as "{}" and read back empty, and a
        // dictionary field is left out.
        private class NoDictionaryResolver : DefaultContractResolver
        {
            private static bool IsDictionary(Type type)
            {
                return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>);
            }

            protected override JsonContract CreateContract(Type objectType)
            {
                if (!IsDictionary(objectType))
                {
                    return base.CreateContract(objectType);
                }
                JsonObjectContract contract = CreateObjectContract(objectType);
                contract.Properties.Clear();
                return contract;
            }

            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                return base.CreateProperties(type, memberSerialization).Where(p => !IsDictionary(p.PropertyType)).ToList();
            }
        }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message)
        {
        }
    }

    public static class Mathf
    {
        public static float Ceil(float f)
        {
            return (float)Math.Ceiling(f);
        }

        public static float Round(float f)
        {
            return (float)Math.Round(f);
        }

        public static int Max(int a, int b)
        {
            return Math.Max(a, b);
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white
        {
            get { return new Color(1, 1, 1, 1); }
        }

        public static bool operator ==(Color x, Color y)
        {
            return x.Equals(y);
        }

        public static bool operator !=(Color x, Color y)
        {
            return !x.Equals(y);
        }

        public override bool Equals(object other)
        {
            return other is Color c && Math.Abs(c.r - r) < 0.002 && Math.Abs(c.g - g) < 0.002 && Math.Abs(c.b - b) < 0.002 && Math.Abs(c.a - a) < 0.002;
        }

        public override int GetHashCode()
        {
            return 0;
        }

        public override string ToString()
        {
            return "RGBA(" + r.ToString("F3") + ", " + g.ToString("F3") + ", " + b.ToString("F3") + ", " + a.ToString("F3") + ")";
        }
    }

    public struct Color32
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;

        public Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static implicit operator Color(Color32 c)
        {
            return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public struct Quaternion
    {
        public static Quaternion identity
        {
            get { return new Quaternion(); }
        }
    }
}
