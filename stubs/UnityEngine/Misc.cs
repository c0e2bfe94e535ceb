// Stand-in for the Unity engine: PlayerPrefs, Application, Screen, Debug and inspector attributes
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>Values kept in persistentDataPath/PlayerPrefs.txt; every change writes the file.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> s_Values;

        /// <summary>
        /// Unity keeps PlayerPrefs in a platform store, such as the registry on Windows, and not in
        /// a text file under persistentDataPath.
        /// </summary>
        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        /// <summary>Not Unity: forgets the cache, so the next use reads the file again.</summary>
        public static void Reload()
        {
            s_Values = null;
        }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values == null)
                {
                    s_Values = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllText(FilePath, Encoding.UTF8).Split('\n'))
                        {
                            int tab = line.IndexOf('\t');
                            if (line.Length < 2 || tab < 0)
                            {
                                continue;
                            }
                            string key = Unescape(line.Substring(1, tab - 1));
                            string v = Unescape(line.Substring(tab + 1));
                            if (line[0] == 'i')
                            {
                                s_Values[key] = int.Parse(v, CultureInfo.InvariantCulture);
                            }
                            else if (line[0] == 'f')
                            {
                                s_Values[key] = float.Parse(v, CultureInfo.InvariantCulture);
                            }
                            else
                            {
                                s_Values[key] = v;
                            }
                        }
                    }
                }
                return s_Values;
            }
        }

        private static string Escape(string s)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in s)
            {
                if (c == '\\') sb.Append("\\\\");
                else if (c == '\n') sb.Append("\\n");
                else if (c == '\r') sb.Append("\\r");
                else if (c == '\t') sb.Append("\\t");
                else if (c == '\0' || char.IsSurrogate(c)) sb.Append("\\u").Append(((int)c).ToString("x4"));
                else sb.Append(c);
            }
            return sb.ToString();
        }

        private static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 >= s.Length)
                {
                    sb.Append(s[i]);
                    continue;
                }
                char c = s[++i];
                if (c == 'n') sb.Append('\n');
                else if (c == 'r') sb.Append('\r');
                else if (c == 't') sb.Append('\t');
                else if (c == 'u')
                {
                    sb.Append((char)int.Parse(s.Substring(i + 1, 4), NumberStyles.HexNumber));
                    i += 4;
                }
                else sb.Append(c);
            }
            return sb.ToString();
        }

        private static void Set(string key, object value)
        {
            Values[key] = value;
            // Unity keeps changes in memory until PlayerPrefs.Save is called or the application
            // quits.
            Save();
        }

        private static T Get<T>(string key, T defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is T t ? t : defaultValue;
        }

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static int GetInt(string key, int defaultValue) => Get(key, defaultValue);
        public static int GetInt(string key) => Get(key, 0);
        public static float GetFloat(string key, float defaultValue) => Get(key, defaultValue);
        public static string GetString(string key, string defaultValue) => Get(key, defaultValue);
        public static string GetString(string key) => Get(key, "");

        public static void Save()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, object> kv in Values)
            {
                string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string v = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                sb.Append(type).Append(Escape(kv.Key)).Append('\t').Append(Escape(v)).Append('\n');
            }
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, sb.ToString(), new UTF8Encoding(false));
        }
    }

    public static class Application
    {
        /// <summary>
        /// Settable here, with a default under the system temp folder; in Unity this path is
        /// read-only and fixed per platform.
        /// </summary>
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "VoxelGameData");
        /// <summary>
        /// Always this fixed value, whereas Unity returns the identifier from the player settings.
        /// </summary>
        public static string identifier => "com.example.voxelgame";

        /// <summary>Not Unity: set by Quit(); the host ends the app after the frame.</summary>
        public static bool isQuitRequested;

        public static void Quit()
        {
            isQuitRequested = true;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// A plain field with no effect here; in Unity, setting it changes whether the device
        /// screen may dim.
        /// </summary>
        public static int sleepTimeout;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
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

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class RequireComponent : Attribute
    {
        /// <summary>
        /// The type is dropped and no component is added, unlike Unity, which adds the required
        /// component when this class is added to a GameObject.
        /// </summary>
        public RequireComponent(Type requiredComponent)
        {
        }
    }
}
