/*
 * A key–value store kept in one JSON file. Each entry records its value's assembly-qualified type
 * beside the serialized value, so Get can rebuild that type. The file is read once on construction
 * and rewritten in full by each Set, and Get deserializes only types in the allow list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;

/// <summary>
/// 持久化存储：一个存储的键值对，存于文件 saveFolder/store.json，每个值旁记下它的类型
/// </summary>
public class SaveStore
{
    /// <summary>
    /// IncludeFields serializes public fields as well as properties; the same options serve both
    /// reading and writing.
    /// </summary>
    static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

    /// <summary>
    /// 存储里可读的类型；文件里写着别的类型时不读
    /// </summary>
    static readonly Type[] types = { typeof(List<KeyConfigPanelCtl.KeyInfo>) };

    string path;

    /// <summary>
    /// key → { "type": 程序集限定类型名, "value": 值的json }
    /// </summary>
    JsonObject root = new JsonObject();

    /// <summary>
    /// 名为store的存储，文件存在时读自Game.saveFolder/store.json
    /// </summary>
    public SaveStore(string store)
    {
        path = Path.Combine(Game.saveFolder, store + ".json");
        if (File.Exists(path))
        {
            root = JsonNode.Parse(File.ReadAllText(path)).AsObject();
        }
    }

    /// <summary>
    /// key下的值，类型同存入时；没有时为null，类型不可读时抛出NotSupportedException
    /// </summary>
    public object Get(string key)
    {
        JsonNode entry = root[key];
        if (entry == null) return null;
        // Passing true makes an unresolvable type name throw before the allow-list check.
        Type type = Type.GetType((string)entry["type"], true);
        if (Array.IndexOf(types, type) < 0) throw new NotSupportedException(type.FullName);
        return entry["value"].Deserialize(type, options);
    }

    /// <summary>
    /// 把value存到key下并立即写文件
    /// </summary>
    public void Set(string key, object value)
    {
        // A null value throws here at GetType.
        root[key] = new JsonObject
        {
            ["type"] = value.GetType().AssemblyQualifiedName,
            ["value"] = JsonSerializer.SerializeToNode(value, value.GetType(), options),
        };
        Directory.CreateDirectory(Game.saveFolder);
        File.WriteAllText(path, root.ToJsonString(options));
    }
}
