using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 背包UI：角色身边的物品图标，背包键展开成一圈或收回中心
/// </summary>
public class BackpackUICtl : MonoBehaviour
{
    /// <summary>Colours of the first icon on the open ring: viewing equipment / items.</summary>
    public static Color color1 = new Color(0.25f, 0.63f, 1f, 1f);
    public static Color color2 = new Color(1f, 0.75f, 0.25f, 1f);

    /// <summary>The icons, in ring order.</summary>
    public List<ItemUICtl> itemList = new List<ItemUICtl>();
    /// <summary>The ring's radius.</summary>
    public float distance = 60;
    /// <summary>The ring shows equipment rather than items (first icon colour).</summary>
    public bool viewEquipState;
    /// <summary>Whose backpack: its controler's Backpack key opens and closes the ring.</summary>
    public CharaCtl chara;

    bool zoomState;

    /// <summary>Instantiates the Backpack UI prefab for chara.</summary>
    public static BackpackUICtl Create(CharaCtl chara)
    {
        BackpackUICtl backpackCtl = Game.Instantiate<BackpackUICtl>(Game.UIObj("Backpack"));
        backpackCtl.chara = chara;
        return backpackCtl;
    }

    /// <summary>The Backpack key opens the ring (every icon moves out onto it) or closes it (back to the centre).</summary>
    void Update()
    {
        if (chara.actionLock) return;
        if (chara.controler.KeyDownOnce(KeyEnum.Backpack))
        {
            zoomState = !zoomState;
            foreach (ItemUICtl itemUICtl in itemList)
            {
                itemUICtl.zoomState = zoomState;
            }
        }
    }
}
