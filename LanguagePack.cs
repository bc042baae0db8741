/*
 * Reads a language file line by line, switching the current section at each bracketed header and
 * adding the trimmed key and text to it. Only the first = splits a line, so the text may itself
 * contain =.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 语言包：Resources/Language/语言.txt，"[节]"一行开始一节，其后每行"键=文字"，'#'开头为注释
/// </summary>
public class LanguagePack
{
    public LanguageInfo keyInfo = new LanguageInfo();
    /// <summary>
    /// 按钮、标题与标签
    /// </summary>
    public LanguageInfo uiInfo = new LanguageInfo();
    /// <summary>
    /// 角色的显示名
    /// </summary>
    public LanguageInfo charaInfo = new LanguageInfo();

    public static LanguagePack Load(string language)
    {
        LanguagePack pack = new LanguagePack();
        Dictionary<string, LanguageInfo> sectionDic = new Dictionary<string, LanguageInfo>
        {
            { "keyInfo", pack.keyInfo },
            { "uiInfo", pack.uiInfo },
            { "charaInfo", pack.charaInfo },
        };
        LanguageInfo section = null;
        foreach (string rawLine in Resources.Load<TextAsset>("Language/" + language).text.Split('\n'))
        {
            string line = rawLine.Trim();
            if (line == string.Empty || line.StartsWith("#")) continue;
            if (line.StartsWith("["))
            {
                // An unknown section name throws KeyNotFoundException.
                section = sectionDic[line.Trim('[', ']')];
                continue;
            }
            int eq = line.IndexOf('=');
            // A pair before any header leaves section null, and a line without = makes eq −1, so
            // Substring throws.
            section.Add(line.Substring(0, eq).Trim(), line.Substring(eq + 1).Trim());
        }
        return pack;
    }
}
