using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 玩家输入：KeyEnum到KeyCode的映射
/// </summary>
public class PlayerCtl
{
    Dictionary<KeyEnum, KeyCode> keyDic = new Dictionary<KeyEnum, KeyCode>();

    /// <summary>Keys already taken by KeyDownOnce in takenFrame.</summary>
    HashSet<KeyEnum> takenSet = new HashSet<KeyEnum>();
    int takenFrame = -1;

    public void SetKey(KeyEnum keyEnum, KeyCode keyCode)
    {
        keyDic[keyEnum] = keyCode;
    }

    public KeyCode GetKeyCode(KeyEnum keyEnum)
    {
        return keyDic[keyEnum];
    }

    /// <summary>Binds the keys of a key list (names through KeySetting.nameEnumDic).</summary>
    public void ApplyKeyList(List<KeyConfigPanelCtl.KeyInfo> keyList)
    {
        foreach (KeyConfigPanelCtl.KeyInfo keyInfo in keyList)
        {
            SetKey(KeySetting.nameEnumDic[keyInfo.keyName], (KeyCode)keyInfo.keyCode);
        }
    }

    /// <summary>The key is held.</summary>
    public bool Key(KeyEnum keyEnum)
    {
        return Input.GetKey(GetKeyCode(keyEnum));
    }

    /// <summary>The key went down this frame.</summary>
    public bool KeyDown(KeyEnum keyEnum)
    {
        return Input.GetKeyDown(GetKeyCode(keyEnum));
    }

    /// <summary>The key went down this frame and no other KeyDownOnce took it yet (one press moves one thing).</summary>
    public bool KeyDownOnce(KeyEnum keyEnum)
    {
        if (takenFrame != Time.frameCount)
        {
            takenFrame = Time.frameCount;
            takenSet.Clear();
        }
        if (!KeyDown(keyEnum) || takenSet.Contains(keyEnum)) return false;
        takenSet.Add(keyEnum);
        return true;
    }
}
