/*
 * Drives one icon slot in three kinds of item UI: a backpack ring, a weapon bar and the menu grid.
 * Each static Create overload instantiates a prefab, sets the type, index and icon, parents the
 * slot and calls Renew(true). After that, Update calls Renew every frame. Backpack slots take
 * their index and ring size from the caller's shared list. Weapon and menu slots take their index
 * from an ItemUIGroup and compare it with the group's current index to decide highlighting. Renew
 * eases position, scale and colours toward their targets each frame instead of setting them
 * outright.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;


public class ItemUICtl : MonoBehaviour {

    Image image { get; set; }
    Image item { get; set; }
    Image shadow { get; set; }
    Image light { get; set; }
    /// <summary>
    /// Writes one sprite to the item and shadow images, and to the light image only when the prefab
    /// has a Light child.
    /// </summary>
    public Sprite icon { get { return item.sprite; } set { if (light != null) { light.sprite = value; } shadow.sprite = item.sprite = value; } }
    public ItemInfo itemInfo { get; set; }
    public RectTransform rectTrs { get; set; }
    public int index { get; set; }
    Type type;
    BackpackUICtl backPackCtl;

    Text _text;
    public Text text { get { if (_text == null) { _text = transform.Find("Num/Text").GetComponent<Text>(); } return _text; } }
    GameObject _numObj;
    public GameObject numObj { get { if (_numObj == null) { _numObj = transform.Find("Num").gameObject; } return _numObj; } }
    /// <summary>
    /// Flips lightState each time it becomes usable, which makes the selected slot's highlight
    /// blink.
    /// </summary>
    CDTimer lightTimer = new CDTimer(0.25f, null, true);
    bool lightState;

    private void Awake()
    {
        image = GetComponent<Image>();
        item = transform.Find("Item").GetComponent<Image>();
        shadow = transform.Find("Shadow").GetComponent<Image>();
        Transform lightTrs = transform.Find("Light");
        if(lightTrs != null)
        {
            light = lightTrs.GetComponent<Image>();
        }
        rectTrs = GetComponent<RectTransform>();
    }

    public void RenewNum()
    {
        int num = itemInfo.count;
        // The count badge shows only for stacks above one, but the text is updated for single
        // items too.
        numObj.SetActive(num > 1);
        text.text = num.ToString();
    }

    List<ItemUICtl> bindList;

    private void Update()
    {
        Renew();
    }

    public bool zoomState { get; set; }

    static float speed = 10;

    public void Renew(bool fast = false)
    {
        // Item slots that are not zoomed keep this zero target, so they slide back to anchored
        // position zero.
        Vector2 target = Vector3.zero;

        if(type == Type.Item)
        {
            if (zoomState)
            {
                // Spreads backpack slots evenly around a circle at backPackCtl.distance: with 8
                // slots, index 2 gets 2 / 8 * 360 = 90 degrees. The x and z of the result become
                // the UI position.
                Vector3 v = GameHelp.CenteringOnPositionRayToPoint(Vector3.zero, ((float)index) / bindList.Count * 360, backPackCtl.distance, "Y");
                target = new Vector2(v.x, v.z);
            }

            if (!fast)
            {
                // Moves a fraction RealDeltaTime * 10 of the remaining distance each frame, so the
                // slot eases in; fast snaps it straight to the target, as Create does.
                rectTrs.anchoredPosition = Vector2.Lerp(rectTrs.anchoredPosition, target, Game.RealDeltaTime() * speed);
            }
            else
            {
                rectTrs.anchoredPosition = target;
            }
        }

        if((type == Type.Wepon || type == Type.MenuItem))
        {
            if(group.index == index)
            {
                lightTimer.Renew();
                if (lightTimer.canUse)
                {
                    lightState = !lightState;
                    lightTimer.Use();
                }
                // The alpha target alternates between 0 and 1 with lightState, so the light fades
                // in and out while this slot is selected.
                light.color = Color.Lerp(light.color, light.color.SetAlpha(lightState ? 0 : 1), Game.RealDeltaTime() * speed);
                // Selected weapons grow toward 1.2 and menu items toward 1.1; unselected slots
                // fade their light and return to scale 1.
                rectTrs.localScale = Vector3.Lerp(rectTrs.localScale, Vector3.one * (type == Type.Wepon ? 1.2f : 1.1f), Game.RealDeltaTime() * speed);
            }
            else
            {
                light.color = Color.Lerp(light.color, light.color.SetAlpha(0), Game.RealDeltaTime() * speed);
                rectTrs.localScale = Vector3.Lerp(rectTrs.localScale, Vector3.one, Game.RealDeltaTime() * speed);
            }
        }


        if(type == Type.MenuItem)
        {
            if (index == group.index)
            {
                // Menu items also dim their background to half alpha when not selected; this
                // easing uses scaled Time.deltaTime, unlike the rest.
                image.color = Color.Lerp(image.color, image.color.SetAlpha(1), Time.deltaTime * 4);
                rectTrs.localScale = Vector3.Lerp(rectTrs.localScale, Vector3.one * 1.1f, Game.RealDeltaTime() * speed);
            }
            else
            {
                image.color = Color.Lerp(image.color, image.color.SetAlpha(0.5f), Time.deltaTime * 4);
                rectTrs.localScale = Vector3.Lerp(rectTrs.localScale, Vector3.one, Game.RealDeltaTime() * speed);
            }
        }


        // Only zoomed backpack slots get the background colouring below.
        if (!zoomState) return;

        if (backPackCtl != null)
        {
            // Slot 0 takes one of two backpack colours depending on viewEquipState; every other
            // slot fades to dark grey.
            if (index == 0)
            {
                if (backPackCtl.viewEquipState)
                {
                    image.color = Color.Lerp(image.color, BackpackUICtl.color1, Time.deltaTime * 4);
                }
                else
                {
                    image.color = Color.Lerp(image.color, BackpackUICtl.color2, Time.deltaTime * 4);
                }
            }
            else
            {
                image.color = Color.Lerp(image.color, ColorHelp.RGBA(24, 24, 24, 255), Time.deltaTime * 4);
            }
        }
    }


    public static ItemUICtl Create(BackpackUICtl backPackCtl, ItemInfo itemInfo, ref List<ItemUICtl> itemList)
    {
        // type stays at its default value Item, so this overload makes backpack ring slots.
        ItemUICtl itemUICtl = Game.Instantiate<ItemUICtl>(Game.UIObj("ItemUI"));
        // The slot keeps the caller's list itself, so Renew's ring angle follows later additions
        // to it; index is the count before adding, i.e. the slot's position.
        itemUICtl.bindList = itemList;
        itemUICtl.index = itemList.Count;
        itemList.Add(itemUICtl);
        itemUICtl.itemInfo = itemInfo;
        itemUICtl.icon = Game.Spt("Icon/Item@" + itemInfo.name);
        itemUICtl.backPackCtl = backPackCtl;
        itemUICtl.transform.SetAbsParent(backPackCtl.transform);
        // Snaps to the target rather than easing from the prefab position.
        itemUICtl.Renew(true);
        return itemUICtl;
    }

    public ItemUIGroup group { get; set; }

    public static ItemUICtl Create(Transform parent, CharaCtl.EquipInfo equipInfo, ItemUIGroup group)
    {
        ItemUICtl itemUICtl = Game.Instantiate<ItemUICtl>(Game.UIObj("WeponUI"));
        itemUICtl.type = Type.Wepon;
        // Add reads rectTrs, which Awake set during Instantiate, to place the slot in the group's
        // grid when the group has a width.
        group.Add(itemUICtl);
        itemUICtl.icon = Game.Spt("Icon/Item@" + equipInfo.equipName);
        itemUICtl.transform.SetAbsParent(parent);
        itemUICtl.Renew(true);
        return itemUICtl;
    }

    public static ItemUICtl Create(Transform parent, ItemInfo itemInfo, ItemUIGroup group)
    {
        ItemUICtl itemUICtl = Game.Instantiate<ItemUICtl>(Game.UIObj("MenuItemUI"));
        itemUICtl.type = Type.MenuItem;
        group.Add(itemUICtl);
        itemUICtl.itemInfo = itemInfo;
        // Sets the count badge directly, using RenewNum's rule of showing it only above one.
        if(itemInfo.count > 1)
        {
            itemUICtl.text.text = itemInfo.count.ToString();
            itemUICtl.numObj.SetActive(true);
        }
        else
        {
            itemUICtl.numObj.SetActive(false);
        }

        itemUICtl.icon = Game.Spt("Icon/Item@" + itemInfo.name);
        itemUICtl.transform.SetAbsParent(parent);
        itemUICtl.Renew(true);
        return itemUICtl;
    }

    public enum Type
    {
        Item,
        Wepon,
        MenuItem,
    }
}
