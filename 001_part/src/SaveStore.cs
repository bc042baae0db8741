using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;

/// <summary>
/// 持久化存储：一个存储的键值对，存于文件 saveFolder/store.json，每个值旁记下它的类型
/// </summary>
public class SaveStore
{
    static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

    string path;

    /// <summary>key → { "type": assembly-qualified type name, "value": the value as json }</summary>
    JsonObject root = new JsonObject();

    /// <summary>The store of that name, read from Game.saveFolder/store.json if the file is there.</summary>
    public SaveStore(string store)
    {
        path = Path.Combine(Game.saveFolder, store + ".json");
        if (File.Exists(path))
        {
            root = JsonNode.Parse(File.ReadAllText(path)).AsObject();
        }
    }

    /// <summary>The value stored under key, of the type it was stored with; null when absent.</summary>
    public object Get(string key)
    {
        JsonNode entry = root[key];
        if (entry == null) return null;
        return entry["value"].Deserialize(Type.GetType((string)entry["type"], true), options);
    }

    /// <summary>Stores value under key and writes the file at once.</summary>
    public void Set(string key, object value)
    {
        root[key] = new JsonObject
        {
            ["type"] = value.GetType().AssemblyQualifiedName,
            ["value"] = JsonSerializer.SerializeToNode(value, value.GetType(), options),
        };
        Directory.CreateDirectory(Game.saveFolder);
        File.WriteAllText(path, root.ToJsonString(options));
    }
}
