using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// 物品数据：Resources/Item/ItemTable.txt 的一行
/// 名称|种类|武器类型|模型前缀|攻击|防御|最大生命|最大护盾|攻速|移速|描述
/// </summary>
public class ItemBase
{
    public enum Kind
    {
        Wepon,
        Equip,
        Ornament,
        Item,
    }

    public string name;
    public Kind kind;
    public CharaCtl.WeponType wpType;
    /// <summary>The animation prefix a weapon gives its chara ("Sword" → "SwordIdle").</summary>
    public string modelPrefix;
    public string description;
    public float atk;
    public float def;
    public float maxHp;
    public float maxShield;
    public float atkSpeed;
    public float movSpeed;

    static Dictionary<string, ItemBase> itemDic;

    /// <summary>The item of that name in the item table; null when there is none.</summary>
    public static ItemBase Get(string name)
    {
        if (itemDic == null)
        {
            itemDic = LoadTable();
        }
        ItemBase itemBase;
        if (!itemDic.TryGetValue(name, out itemBase))
        {
            Debug.LogError("no item " + name + " in Item/ItemTable");
            return null;
        }
        return itemBase;
    }

    static Dictionary<string, ItemBase> LoadTable()
    {
        Dictionary<string, ItemBase> dic = new Dictionary<string, ItemBase>();
        TextAsset textAsset = Resources.Load<TextAsset>("Item/ItemTable");
        if (textAsset == null)
        {
            Debug.LogError("no item table Item/ItemTable");
            return dic;
        }
        foreach (string rawLine in textAsset.text.Split('\n'))
        {
            string line = rawLine.Trim();
            if (line == string.Empty || line.StartsWith("#")) continue;
            string[] cells = line.Split('|');
            if (cells.Length != 11)
            {
                Debug.LogError("item table: " + cells.Length + " cells instead of 11: " + line);
                continue;
            }
            try
            {
                ItemBase itemBase = new ItemBase
                {
                    name = cells[0].Trim(),
                    kind = (Kind)Enum.Parse(typeof(Kind), cells[1].Trim()),
                    wpType = (CharaCtl.WeponType)Enum.Parse(typeof(CharaCtl.WeponType), cells[2].Trim()),
                    modelPrefix = cells[3].Trim(),
                    atk = Number(cells[4]),
                    def = Number(cells[5]),
                    maxHp = Number(cells[6]),
                    maxShield = Number(cells[7]),
                    atkSpeed = Number(cells[8]),
                    movSpeed = Number(cells[9]),
                    description = cells[10].Trim(),
                };
                dic[itemBase.name] = itemBase;
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is OverflowException)
            {
                Debug.LogError("item table: " + e.Message + ": " + line);
            }
        }
        return dic;
    }

    static float Number(string cell)
    {
        return float.Parse(cell.Trim(), CultureInfo.InvariantCulture);
    }

    /// <summary>The description shown in the menu: name, text and stats.</summary>
    public string CallDescription(CharaCtl chara)
    {
        LanguageInfo uiInfo = GameManager.languagePack.uiInfo;
        StringBuilder builder = new StringBuilder();
        builder.Append("<color=#40a0ff>").Append(name).Append("</color>");
        if (kind == Kind.Wepon)
        {
            builder.Append("  [").Append(uiInfo.Get("Wp" + wpType)).Append("]");
        }
        builder.Append('\n').Append(description);
        AppendStat(builder, uiInfo.Get("StatAtk"), atk, false);
        AppendStat(builder, uiInfo.Get("StatDef"), def, false);
        AppendStat(builder, uiInfo.Get("StatMaxHp"), maxHp, false);
        AppendStat(builder, uiInfo.Get("StatMaxShield"), maxShield, false);
        AppendStat(builder, uiInfo.Get("StatAtkSpeed"), atkSpeed, true);
        AppendStat(builder, uiInfo.Get("StatMovSpeed"), movSpeed, false);
        return builder.ToString();
    }

    static void AppendStat(StringBuilder builder, string label, float value, bool percent)
    {
        if (value == 0) return;
        string sign = value > 0 ? "+" : "";
        string text = percent ? (value * 100).ToString("f0", CultureInfo.InvariantCulture) + "%" : value.ToString("0.##", CultureInfo.InvariantCulture);
        builder.Append('\n').Append(label).Append(' ').Append(sign).Append(text);
    }
}
