// Stand-in for the Unity engine (UnityEngine): PlayerPrefs (a real store of keys, saved as JSON to PlayerPrefs.json under Application.persistentDataPath).
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static partial class PlayerPrefs
    {
        /// <summary>Values are int, float or string; a key holds one of them.</summary>
        static Dictionary<string, object> store;
        static bool dirty, hooked;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        /// <summary>Read from the file on first use.</summary>
        static Dictionary<string, object> Store
        {
            get
            {
                if (store != null) return store;
                store = new Dictionary<string, object>();
                if (!hooked)
                {
                    // The program ends after the loop stopped on Application.Quit: the OnApplicationQuit writes land too.
                    hooked = true;
                    System.AppDomain.CurrentDomain.ProcessExit += (s, e) => { if (Application.isQuitting) SaveIfChanged(); };
                }
                string file = FilePath;
                if (!File.Exists(file)) return store;
                try
                {
                    using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file));
                    foreach (JsonProperty kind in doc.RootElement.EnumerateObject())
                        foreach (JsonProperty p in kind.Value.EnumerateObject())
                            store[p.Name] = kind.Name == "int" ? p.Value.GetInt32()
                                : kind.Name == "float" ? p.Value.GetSingle()
                                : (object)p.Value.GetString();
                }
                catch (System.Exception e) { Debug.LogWarning("PlayerPrefs: could not read " + file + ": " + e.Message); }
                return store;
            }
        }

        public static void SetInt(string key, int value) { Store[key] = value; dirty = true; }
        public static void SetFloat(string key, float value) { Store[key] = value; dirty = true; }
        public static void SetString(string key, string value) { Store[key] = value ?? ""; dirty = true; }

        public static int GetInt(string key, int defaultValue = 0) => Store.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Store.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Store.TryGetValue(key, out object v) && v is string s ? s : defaultValue;

        public static void DeleteAll() { Store.Clear(); dirty = true; }

        /// <summary>Writes the store to its file.</summary>
        public static void Save()
        {
            var kinds = new Dictionary<string, Dictionary<string, object>>
            {
                ["int"] = new Dictionary<string, object>(),
                ["float"] = new Dictionary<string, object>(),
                ["string"] = new Dictionary<string, object>(),
            };
            foreach (var kv in Store)
                kinds[kv.Value is int ? "int" : kv.Value is float ? "float" : "string"][kv.Key] = kv.Value;
            File.WriteAllText(FilePath, JsonSerializer.Serialize(kinds));
            dirty = false;
        }

        /// <summary>Unity writes the store when the application quits: the loop calls this once Application.Quit was asked,
        /// and again when the program ends after quitting.</summary>
        internal static void SaveIfChanged()
        {
            if (dirty && store != null) Save();
        }

        /// <summary>Stand-in: forgets what is in memory, so the next use reads the file again (as a new run would).</summary>
        public static void Reload() { store = null; dirty = false; }
    }
}
