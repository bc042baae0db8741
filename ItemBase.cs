/*
 * Item definitions are parsed from a Resources text asset on the first Get and cached by name.
 * Each non-comment line is split into pipe-separated cells that map in order onto the fields.
 * Numbers use the invariant culture, so a decimal point reads the same on every locale.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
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
    /// <summary>
    /// 武器给角色的动画前缀（"Sword" → "SwordIdle"）
    /// </summary>
    public string modelPrefix;
    public string description;
    public float atk;
    public float def;
    public float maxHp;
    public float maxShield;
    public float atkSpeed;
    public float movSpeed;

    static Dictionary<string, ItemBase> itemDic;

    public static ItemBase Get(string name)
    {
        if (itemDic == null)
        {
            itemDic = LoadTable();
        }
        // An unknown name throws KeyNotFoundException.
        return itemDic[name];
    }

    static Dictionary<string, ItemBase> LoadTable()
    {
        Dictionary<string, ItemBase> dic = new Dictionary<string, ItemBase>();
        foreach (string rawLine in Resources.Load<TextAsset>("Item/ItemTable").text.Split('\n'))
        {
            string line = rawLine.Trim();
            // Trim also strips the \r that Windows line endings leave after splitting on \n.
            if (line == string.Empty || line.StartsWith("#")) continue;
            string[] cells = line.Split('|');
            // A short line, a bad enum name or a bad number throws here and aborts the load, which
            // leaves itemDic null so the next Get tries again.
            ItemBase itemBase = new ItemBase
            {
                name = cells[0],
                kind = Enum.Parse<Kind>(cells[1]),
                wpType = Enum.Parse<CharaCtl.WeponType>(cells[2]),
                modelPrefix = cells[3],
                atk = Number(cells[4]),
                def = Number(cells[5]),
                maxHp = Number(cells[6]),
                maxShield = Number(cells[7]),
                atkSpeed = Number(cells[8]),
                movSpeed = Number(cells[9]),
                description = cells[10],
            };
            // A repeated name replaces the earlier entry.
            dic[itemBase.name] = itemBase;
        }
        return dic;
    }

    static float Number(string cell)
    {
        return float.Parse(cell, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// 菜单中的描述：名称加说明
    /// </summary>
    public string CallDescription(CharaCtl chara)
    {
        // The name is wrapped in a Unity rich-text colour tag.
        return "<color=#40a0ff>" + name + "</color>\n" + description;
    }
}
