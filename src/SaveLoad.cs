using System;
using System.IO;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using UnityEngine;

/// <summary>
/// Runs, high-score records and run statistics as JSON files under Application.persistentDataPath.
/// [Serializable] classes are written field by field, private fields included; a field holding a
/// subclass of its declared type (PlayerInventoryData, EnemyData, ...) records the subclass.
/// </summary>
public static class SaveLoad
{
    // Fields mode for [Serializable] types; types with no parameterless constructor are made without one.
    private class FieldsResolver : DefaultContractResolver
    {
        public FieldsResolver()
        {
            IgnoreSerializableAttribute = false;
        }

        protected override JsonObjectContract CreateObjectContract(Type objectType)
        {
            JsonObjectContract contract = base.CreateObjectContract(objectType);
            if (contract.DefaultCreator == null)
                contract.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
            return contract;
        }
    }

    static JsonSerializerSettings settings = new JsonSerializerSettings
    {
        ContractResolver = new FieldsResolver(),
        TypeNameHandling = TypeNameHandling.Auto,
        TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple,
        ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
        Converters = { new StringEnumConverter() },
        Formatting = Formatting.Indented
    };

    static string GamePath(bool isDailyChallenge)
    {
        return Path.Combine(Application.persistentDataPath, isDailyChallenge ? "daily.json" : "game.json");
    }

    static string RecordsPath(Difficulty difficulty)
    {
        return Path.Combine(Application.persistentDataPath, "records_" + difficulty + ".json");
    }

    static string EventsPath(string name)
    {
        return Path.Combine(Application.persistentDataPath, "events", name + ".json");
    }

    static void Write(string path, object data)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, JsonConvert.SerializeObject(data, settings));
    }

    // Null when the file is missing or cannot be read.
    static T Read<T>(string path) where T : class
    {
        try
        {
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(path), settings);
        }
        catch (IOException e)
        {
            Debug.Log("Could not read " + path + ": " + e.Message);
            return null;
        }
        catch (UnauthorizedAccessException e)
        {
            Debug.Log("Could not read " + path + ": " + e.Message);
            return null;
        }
        catch (JsonException e)
        {
            Debug.Log("Could not read " + path + ": " + e.Message);
            return null;
        }
    }

    static void DeleteFile(string path)
    {
        if (File.Exists(path))
            File.Delete(path);
    }

    public static bool SaveExists
    {
        get { return File.Exists(GamePath(false)); }
    }

    public static void Save(GameData data, bool isDailyChallenge)
    {
        Write(GamePath(isDailyChallenge), data);
    }

    public static GameData Load(bool isDailyChallenge)
    {
        return Read<GameData>(GamePath(isDailyChallenge));
    }

    public static void Delete(bool isDailyChallenge)
    {
        DeleteFile(GamePath(isDailyChallenge));
    }

    public static void Save(RecordsData records)
    {
        Write(RecordsPath(records.difficulty), records);
    }

    public static bool RecordExists(Difficulty difficulty)
    {
        return File.Exists(RecordsPath(difficulty));
    }

    public static RecordsData LoadRecords(Difficulty difficulty)
    {
        return Read<RecordsData>(RecordsPath(difficulty));
    }

    /// <summary>
    /// Writes the run's statistics to a file of their own and returns the name to load it by.
    /// </summary>
    public static string Save(EventsData data)
    {
        string name = Guid.NewGuid().ToString("N");
        Write(EventsPath(name), data);
        return name;
    }

    public static EventsData LoadEvents(string name)
    {
        return Read<EventsData>(EventsPath(name));
    }

    public static void DeleteEventsData(string name)
    {
        DeleteFile(EventsPath(name));
    }
}
