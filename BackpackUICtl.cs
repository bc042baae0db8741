/*
 * Toggles a character's inventory icons between a ring and the centre. Create instantiates the
 * Backpack UI prefab for a character. Update flips zoomState on each press of that character's
 * backpack key and copies it to every ItemUICtl in itemList.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 背包UI：角色身边的物品图标，背包键展开成一圈或收回中心
/// </summary>
public class BackpackUICtl : MonoBehaviour
{
    /// <summary>
    /// 展开时首个图标的颜色：看装备/物品
    /// </summary>
    public static Color color1 = new Color(0.25f, 0.63f, 1f, 1f);
    public static Color color2 = new Color(1f, 0.75f, 0.25f, 1f);

    /// <summary>
    /// 图标，按环上顺序
    /// </summary>
    public List<ItemUICtl> itemList = new List<ItemUICtl>();
    /// <summary>
    /// 环的半径
    /// </summary>
    public float distance = 60;
    /// <summary>
    /// 环上是装备而非物品（决定首个图标颜色）
    /// </summary>
    public bool viewEquipState;
    /// <summary>
    /// 背包的主人：其controler的背包键开关环
    /// </summary>
    public CharaCtl chara;

    bool zoomState;

    public static BackpackUICtl Create(CharaCtl chara)
    {
        BackpackUICtl backpackCtl = Game.Instantiate<BackpackUICtl>(Game.UIObj("Backpack"));
        backpackCtl.chara = chara;
        return backpackCtl;
    }

    /// <summary>
    /// 背包键展开环（图标都移到环上）或收回中心
    /// </summary>
    void Update()
    {
        // Key presses are ignored while the character's actions are locked.
        if (chara.actionLock) return;
        if (chara.controler.KeyDownOnce(KeyEnum.Backpack))
        {
            // Every icon gets the same new state, even icons whose own zoomState had drifted from
            // this one.
            zoomState = !zoomState;
            foreach (ItemUICtl itemUICtl in itemList)
            {
                itemUICtl.zoomState = zoomState;
            }
        }
    }
}
