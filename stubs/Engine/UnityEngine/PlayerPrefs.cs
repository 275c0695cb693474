// Stand-in for Unity's UnityEngine.PlayerPrefs, kept in playerprefs.json in the data folder: a headless version for the game's scripts.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public class PlayerPrefs
    {
        private sealed class Store
        {
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }

        private static Store _store = new Store();

        private static string FilePath => Path.Combine(Application.DataFolder, "playerprefs.json");

        /// <summary>Reads the file of the data folder (at Boot).</summary>
        internal static void Load()
        {
            _store = new Store();
            string path = FilePath;
            if (!File.Exists(path)) return;
            try
            {
                _store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) ?? new Store();
                _store.Ints ??= new Dictionary<string, int>();
                _store.Floats ??= new Dictionary<string, float>();
                _store.Strings ??= new Dictionary<string, string>();
            }
            catch (JsonException e)
            {
                Debug.LogWarning("PlayerPrefs file unreadable, starting empty: " + e.Message);
                _store = new Store();
            }
        }

        private static void Write()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(_store, new JsonSerializerOptions { WriteIndented = true }));
        }

        private static void RemoveEverywhere(string key)
        {
            _store.Ints.Remove(key);
            _store.Floats.Remove(key);
            _store.Strings.Remove(key);
        }

        public static void SetInt(string key, int value)
        {
            RemoveEverywhere(key);
            _store.Ints[key] = value;
            // Every Set writes the whole file at once in this stub, unlike Unity, which keeps
            // changes in memory until Save or application quit.
            Write();
        }

        public static void SetFloat(string key, float value)
        {
            RemoveEverywhere(key);
            _store.Floats[key] = value;
            Write();
        }

        public static void SetString(string key, string value)
        {
            RemoveEverywhere(key);
            _store.Strings[key] = value ?? "";
            Write();
        }

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => _store.Ints.TryGetValue(key, out int v) ? v : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => _store.Floats.TryGetValue(key, out float v) ? v : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => _store.Strings.TryGetValue(key, out string v) ? v : defaultValue;

        public static bool HasKey(string key) => _store.Ints.ContainsKey(key) || _store.Floats.ContainsKey(key) || _store.Strings.ContainsKey(key);

        public static void DeleteAll()
        {
            _store = new Store();
            Write();
        }

        public static void Save() => Write();
    }
}
