using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 语言包：Resources/Language/语言.txt，"[节]"一行开始一节，其后每行"键=文字"，'#'开头为注释
/// </summary>
public class LanguagePack
{
    /// <summary>Key names (key settings).</summary>
    public LanguageInfo keyInfo = new LanguageInfo();
    /// <summary>Buttons, titles and labels.</summary>
    public LanguageInfo uiInfo = new LanguageInfo();
    /// <summary>Display names of the charas.</summary>
    public LanguageInfo charaInfo = new LanguageInfo();

    public static LanguagePack Load(string language)
    {
        LanguagePack pack = new LanguagePack();
        TextAsset textAsset = Resources.Load<TextAsset>("Language/" + language);
        if (textAsset == null)
        {
            Debug.LogError("no language pack Language/" + language);
            return pack;
        }
        Dictionary<string, LanguageInfo> sectionDic = new Dictionary<string, LanguageInfo>
        {
            { "keyInfo", pack.keyInfo },
            { "uiInfo", pack.uiInfo },
            { "charaInfo", pack.charaInfo },
        };
        LanguageInfo section = null;
        foreach (string rawLine in textAsset.text.Split('\n'))
        {
            string line = rawLine.Trim();
            if (line == string.Empty || line.StartsWith("#")) continue;
            if (line.StartsWith("[") && line.EndsWith("]"))
            {
                string sectionName = line.Substring(1, line.Length - 2);
                if (!sectionDic.TryGetValue(sectionName, out section))
                {
                    Debug.LogWarning("language pack " + language + ": unknown section " + sectionName);
                }
                continue;
            }
            int eq = line.IndexOf('=');
            if (eq <= 0 || section == null)
            {
                Debug.LogWarning("language pack " + language + ": line skipped: " + line);
                continue;
            }
            section.Add(line.Substring(0, eq).Trim(), line.Substring(eq + 1).Trim().Replace("\\n", "\n"));
        }
        return pack;
    }
}
