/*
 * Holds one section's key-to-text dictionary. Add overwrites a repeated key, so the last entry
 * read wins.
 */
using System.Collections.Generic;

/// <summary>
/// 语言包的一节（keyInfo、uiInfo、charaInfo）
/// </summary>
public class LanguageInfo
{
    public Dictionary<string, KVInfo> kvInfoDic = new Dictionary<string, KVInfo>();

    public void Add(string key, string value)
    {
        kvInfoDic[key] = new KVInfo(value);
    }

    /// <summary>
    /// key的文字，语言包中没有时为key本身
    /// </summary>
    public string Get(string key)
    {
        KVInfo kvInfo;
        return kvInfoDic.TryGetValue(key, out kvInfo) ? kvInfo.value : key;
    }
}
