/*
 * Keeps an ordered list of item slots with a selected index. It moves the selection by one step
 * with wrap-around, or by a row with clamping. It also lays slots out in a grid of widthCount
 * columns as they are added.
 */
using UnityEngine;
using System.Collections.Generic;


public class ItemUIGroup{
    public List<ItemUICtl> itemList = new List<ItemUICtl>();
    public int index;
    public int widthCount;
    public Vector2 delta;
    public int line;

    public ItemUICtl preChose
    {
        get
        {
            // Throws on an empty list, which is why MenuPanel checks Count before using it.
            return itemList[index];
        }
    }

    public void Next()
    {
        if(index == itemList.Count - 1)
        {
            index = 0;
        }
        else
        {
            index++;
        }
    }

    public void Last()
    {
        if (index == 0)
        {
            index = itemList.Count - 1;
        }
        else
        {
            index--;
        }
    }

    public void PageUp()
    {
        // Moves one row up and clamps: with widthCount 6, index 4 becomes -2 and then 0.
        index -= widthCount;
        if (index < 0)
        {
            index = 0;
        }
    }

    public void PageDown()
    {
        index += widthCount;
        // With 10 slots and widthCount 6, index 7 becomes 13 and is clamped to 9.
        if (index > itemList.Count - 1)
        {
            index = itemList.Count - 1;
        }
    }

    public void Add(ItemUICtl itemUI)
    {
        itemUI.group = this;
        itemUI.index = itemList.Count;
        itemList.Add(itemUI);
        if(widthCount > 0)
        {
            // Grid cell from the new index: index 7 with widthCount 6 is row 1, column 1, so a
            // delta of (64, -64) puts it at (64, -64). line keeps the last row used.
            line = itemUI.index / widthCount;
            int count = itemUI.index % widthCount;
            itemUI.rectTrs.anchoredPosition = new Vector2(delta.x * count, line * delta.y);
        }
    }

    public void Clear()
    {
        foreach(ItemUICtl itemUI in itemList)
        {
            MonoBehaviour.Destroy(itemUI.gameObject);
        }
        itemList.Clear();
        index = 0;
    }

    public void SwapIcon(int index, Sprite icon)
    {
        itemList[index].icon = icon;
    }

}
