// Stand-in for Unity's UnityEngine.PlayerPrefs: kept in a JSON file (path set by Engine.Reset), written on every change.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Store store = new Store();
        static string path;

        internal static void Open(string file)
        {
            path = file;
            store = File.Exists(file) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(file)) : new Store();
        }

        public static void Save()
        {
            if (path != null)
            {
                File.WriteAllText(path, JsonSerializer.Serialize(store));
            }
        }

        static void Set<T>(Dictionary<string, T> dict, string key, T value)
        {
            DeleteKey(key);
            dict[key] = value;
            // Every set writes the whole store to the JSON file, while Unity keeps changes in
            // memory until Save is called or the application quits.
            Save();
        }

        static T Get<T>(Dictionary<string, T> dict, string key, T defaultValue)
        {
            return dict.TryGetValue(key, out T value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value) { Set(store.ints, key, value); }
        public static void SetFloat(string key, float value) { Set(store.floats, key, value); }
        public static void SetString(string key, string value) { Set(store.strings, key, value); }
        public static int GetInt(string key, int defaultValue = 0) { return Get(store.ints, key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0) { return Get(store.floats, key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(store.strings, key, defaultValue); }

        public static bool HasKey(string key)
        {
            return store.ints.ContainsKey(key) || store.floats.ContainsKey(key) || store.strings.ContainsKey(key);
        }

        /// <summary>
        /// DeleteKey is private here, so callers cannot remove a single key, unlike Unity's public
        /// PlayerPrefs.DeleteKey. Here it only serves Set, which keeps each key in one of the three
        /// maps.
        /// </summary>
        static void DeleteKey(string key)
        {
            store.ints.Remove(key);
            store.floats.Remove(key);
            store.strings.Remove(key);
        }

        public static void DeleteAll()
        {
            store = new Store();
            Save();
        }
    }
}
