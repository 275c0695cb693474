// Stand-in for Easy Save 3's ES3 class: key/value files in the data folder, each a JSON object of key -> value.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization.Metadata;
using UnityEngine;

public static class ES3
{
    // Public fields and read/write properties are saved, as Easy Save does; get-only properties
    // (Vector3.normalized and the like) are left out.
    private static readonly JsonSerializerOptions _options = new JsonSerializerOptions
    {
        IncludeFields = true,
        TypeInfoResolver = new DefaultJsonTypeInfoResolver
        {
            Modifiers =
            {
                info =>
                {
                    if (info.Kind != JsonTypeInfoKind.Object)
                    {
                        return;
                    }
                    for (int i = info.Properties.Count - 1; i >= 0; i--)
                    {
                        if (info.Properties[i].Set == null)
                        {
                            info.Properties.RemoveAt(i);
                        }
                    }
                }
            }
        }
    };

    public static void Save<T>(string key, T value, string filePath)
    {
        string path = FullPath(filePath);
        JsonObject data = File.Exists(path) ? Read(path) : new JsonObject();
        // Easy Save writes each key as an object that holds a type name beside the value, while
        // here the serialized value sits bare under the key, so the two file layouts differ.
        data[key] = JsonSerializer.SerializeToNode(value, _options);
        Write(path, data);
    }

    public static T Load<T>(string key, string filePath)
    {
        string path = FullPath(filePath);
        if (!File.Exists(path))
        {
            throw new FileNotFoundException("File \"" + path + "\" could not be found.", path);
        }
        if (!Read(path).TryGetPropertyValue(key, out JsonNode node))
        {
            throw new KeyNotFoundException("Key \"" + key + "\" was not found in file \"" + path + "\".");
        }
        return node == null ? default : node.Deserialize<T>(_options);
    }

    public static T Load<T>(string key, string filePath, T defaultValue)
    {
        return KeyExists(key, filePath) ? Load<T>(key, filePath) : defaultValue;
    }

    public static bool KeyExists(string key, string filePath)
    {
        string path = FullPath(filePath);
        return File.Exists(path) && Read(path).ContainsKey(key);
    }

    public static bool FileExists(string filePath)
    {
        return File.Exists(FullPath(filePath));
    }

    public static void DeleteFile(string filePath)
    {
        string path = FullPath(filePath);
        if (File.Exists(path))
        {
            File.Delete(path);
        }
    }

    // Relative paths are taken from the data folder; absolute ones are used as given.
    private static string FullPath(string filePath)
    {
        return Path.Combine(Application.persistentDataPath, filePath);
    }

    private static JsonObject Read(string path)
    {
        string text = File.ReadAllText(path);
        return text.Trim().Length == 0 ? new JsonObject() : JsonNode.Parse(text).AsObject();
    }

    private static void Write(string path, JsonObject data)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, data.ToJsonString());
    }
}
