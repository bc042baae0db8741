/*
 * GameManager.Start clears this static table before refilling it, and PlayerCtl.ApplyKeyList reads
 * it.
 */
using System.Collections.Generic;

/// <summary>
/// 按键设置：按键名与KeyEnum的对应（KeyConfigPanelCtl.LoadKeyConfigList填入）
/// </summary>
public static class KeySetting
{
    public static Dictionary<string, KeyEnum> nameEnumDic = new Dictionary<string, KeyEnum>();
}
