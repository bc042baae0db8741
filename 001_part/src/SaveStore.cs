using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

/// <summary>
/// 持久化存储：一个存储的键值对，存于文件 saveFolder/store.json，每个值旁记下它的类型
/// </summary>
public class SaveStore
{
    static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public string path { get; private set; }

    /// <summary>key → (type name, value as json)</summary>
    Dictionary<string, KeyValuePair<string, string>> valueDic = new Dictionary<string, KeyValuePair<string, string>>();

    /// <summary>The file's write time when it was last read or written (MinValue: no file).</summary>
    DateTime fileTime = DateTime.MinValue;

    /// <summary>The store of that name, read from Game.saveFolder/store.json if the file is there.</summary>
    public SaveStore(string store)
    {
        path = Path.Combine(Game.saveFolder, store + ".json");
        Load();
    }

    DateTime FileTime()
    {
        return File.Exists(path) ? File.GetLastWriteTimeUtc(path) : DateTime.MinValue;
    }

    /// <summary>Reads the file (again); no file is an empty store.</summary>
    void Load()
    {
        valueDic.Clear();
        fileTime = FileTime();
        if (fileTime == DateTime.MinValue) return;
        try
        {
            JsonObject root = JsonNode.Parse(File.ReadAllText(path)) as JsonObject;
            if (root == null) throw new JsonException("not a json object");
            foreach (KeyValuePair<string, JsonNode> item in root)
            {
                JsonObject entry = item.Value as JsonObject;
                if (entry == null || entry["type"] == null) continue;
                JsonNode value = entry["value"];
                valueDic[item.Key] = new KeyValuePair<string, string>((string)entry["type"], value == null ? "null" : value.ToJsonString());
            }
        }
        catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is IOException)
        {
            Debug.LogError("save store " + path + " cannot be read: " + e.Message);
            valueDic.Clear();
        }
    }

    /// <summary>The value stored under key, of the type it was stored with; null when absent.</summary>
    public object Get(string key)
    {
        //文件被别处改过或删掉时重新读取
        if (FileTime() != fileTime) Load();
        KeyValuePair<string, string> entry;
        if (!valueDic.TryGetValue(key, out entry)) return null;
        Type type = FindType(entry.Key);
        if (type == null)
        {
            Debug.LogWarning("save store " + path + ": unknown type " + entry.Key + " of " + key);
            return null;
        }
        try
        {
            return JsonSerializer.Deserialize(entry.Value, type, options);
        }
        catch (JsonException e)
        {
            Debug.LogWarning("save store " + path + ": " + key + " is not a " + type.Name + ": " + e.Message);
            return null;
        }
    }

    /// <summary>Stores value under key (null removes it) and writes the file at once.</summary>
    public void Set(string key, object value)
    {
        if (FileTime() != fileTime) Load();
        if (value == null)
        {
            valueDic.Remove(key);
        }
        else
        {
            Type type = value.GetType();
            valueDic[key] = new KeyValuePair<string, string>(type.AssemblyQualifiedName, JsonSerializer.Serialize(value, type, options));
        }
        Save();
    }

    void Save()
    {
        JsonObject root = new JsonObject();
        foreach (KeyValuePair<string, KeyValuePair<string, string>> item in valueDic)
        {
            root[item.Key] = new JsonObject
            {
                ["type"] = item.Value.Key,
                ["value"] = JsonNode.Parse(item.Value.Value),
            };
        }
        string folder = Path.GetDirectoryName(path);
        if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);
        File.WriteAllText(path, root.ToJsonString(options));
        fileTime = FileTime();
    }

    /// <summary>A type by its assembly-qualified name, matching loaded assemblies by simple name (any version).</summary>
    static Type FindType(string typeName)
    {
        return Type.GetType(typeName, name => AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name.Name), null, false);
    }
}
