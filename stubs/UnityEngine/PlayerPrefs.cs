// Stand-in for UnityEngine.PlayerPrefs: kept in PlayerPrefs.json under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Keeps int and string prefs in a JSON file; each SetInt, SetString and DeleteKey saves it at
    /// once, while Unity writes to disk only on Save or at quit.
    /// </summary>
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints { get; set; } = new();
            public Dictionary<string, string> strings { get; set; } = new();
        }

        static Store store;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Store S => store ??= Read();

        static Store Read() => File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) ?? new Store() : new Store();

        // Forgets the cached values; the next use reads the file again (Engine.Reset).
        internal static void Load() => store = null;

        public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(S));

        public static bool HasKey(string key) => S.ints.ContainsKey(key) || S.strings.ContainsKey(key);

        public static int GetInt(string key, int defaultValue = 0) => S.ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => S.strings.TryGetValue(key, out var v) ? v : defaultValue;

        public static void SetInt(string key, int value) { Remove(key); S.ints[key] = value; Save(); }
        public static void SetString(string key, string value) { Remove(key); S.strings[key] = value; Save(); }

        public static void DeleteKey(string key) { Remove(key); Save(); }

        static void Remove(string key) { S.ints.Remove(key); S.strings.Remove(key); }
    }
}
