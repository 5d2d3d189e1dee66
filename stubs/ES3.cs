// Stand-in for Easy Save 3 (ES3): each key's value is kept as JSON in one save file under
// Application.persistentDataPath, so a new process reads back what an earlier one saved.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

public static class ES3
{
    private static string FilePath => Path.Combine(Application.persistentDataPath, "SaveFile.es3");

    private static Dictionary<string, JsonElement> ReadAll() =>
        File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)) : new Dictionary<string, JsonElement>();

    public static void Save<T>(string key, T value)
    {
        var all = ReadAll();
        all[key] = JsonSerializer.SerializeToElement(value);
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(FilePath, JsonSerializer.Serialize(all));
    }

    public static T Load<T>(string key, T defaultValue) =>
        ReadAll().TryGetValue(key, out var value) ? value.Deserialize<T>() : defaultValue;
}
