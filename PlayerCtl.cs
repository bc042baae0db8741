/*
 * Maps game actions to key codes and answers held, pressed and claimed-press queries through
 * Unity's Input. KeyDownOnce keeps a set of actions claimed this frame, which the first call of a
 * new frame clears. Only the first caller for an action in a frame gets true.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 玩家输入：KeyEnum到KeyCode的映射
/// </summary>
public class PlayerCtl
{
    Dictionary<KeyEnum, KeyCode> keyDic = new Dictionary<KeyEnum, KeyCode>();

    /// <summary>
    /// takenFrame帧中已被KeyDownOnce取走的键
    /// </summary>
    HashSet<KeyEnum> takenSet = new HashSet<KeyEnum>();
    int takenFrame = -1;

    public void SetKey(KeyEnum keyEnum, KeyCode keyCode)
    {
        keyDic[keyEnum] = keyCode;
    }

    public KeyCode GetKeyCode(KeyEnum keyEnum)
    {
        // An action with no bound key throws KeyNotFoundException.
        return keyDic[keyEnum];
    }

    /// <summary>
    /// 绑定keyList的键（名称经KeySetting.nameEnumDic转换）
    /// </summary>
    public void ApplyKeyList(List<KeyConfigPanelCtl.KeyInfo> keyList)
    {
        foreach (KeyConfigPanelCtl.KeyInfo keyInfo in keyList)
        {
            // An unknown key name throws, and the stored integer is cast straight to KeyCode.
            SetKey(KeySetting.nameEnumDic[keyInfo.keyName], (KeyCode)keyInfo.keyCode);
        }
    }

    public bool Key(KeyEnum keyEnum)
    {
        return Input.GetKey(GetKeyCode(keyEnum));
    }

    public bool KeyDown(KeyEnum keyEnum)
    {
        return Input.GetKeyDown(GetKeyCode(keyEnum));
    }

    /// <summary>
    /// 本帧按下且未被其他KeyDownOnce取走（一次按键只动一处）
    /// </summary>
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
