/*
 * In-game menu panel showing the player's stats and a six-column grid of weapons, equipment,
 * ornaments or backpack items. OnAwake fills in the stats and locks the character's actions,
 * OnDestroy unlocks them, and Start opens the weapon tab. Each SwapTo method clears the shared
 * ItemUIGroup, rebuilds its slots and selects the first one. Arrow keys from player 1 move the
 * selection and call Chose, which on the weapon tab also equips the selected weapon. ResumeGame
 * and BackToTitle restore the time scales and close the panel, and BackToTitle first tears down
 * the running game.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class MenuPanel : PanelCtl
{
    public ValueBarCtl hpBar;
    public ValueBarCtl spBar;

    public Text desLabel;
    public Text spLabel;
    public Text hpLabel;
    public Text spRevLabel;
    public Text dmgLabel;
    public Text defLabel;
    public Text defRateLabel;
    public Text atkSpdLabel;
    public Text movSpdLabel;
    public Text goldLabel;
    public Text soulLabel;
    public Text nameLabel;

    public RectTransform btnRoot;
    public RectTransform itemRoot;

    /// <summary>
    /// One group serves every tab; its index is the position in whichever list the current tab was
    /// built from.
    /// </summary>
    ItemUIGroup group = new ItemUIGroup();

    Type type = Type.None;
    enum Type
    {
        None,
        Wepon,
        Equip,
        Ornament,
        Item,
    }

    public override void OnAwake()
    {
        RenewInfo();
        group.widthCount = 6;
        // Cells are 64 units apart, with rows running downward.
        group.delta = new Vector2(64, -64);
        GameManager.myChara.actionLock = true;
    }

    void Start()
    {
        SwapToWepon();
    }

    public void RenewInfo()
    {
        nameLabel.text = "<size=32>Lv</size>." + GameManager.myChara.info.lv + "  <color=#40a0ff>" + GameManager.myChara.info.name.ToString() + "</color>";
        goldLabel.text = GameManager.myChara.info.gold.ToString();
        soulLabel.text = GameManager.myChara.info.soul.ToString();
        dmgLabel.text = GameManager.myChara.info.atk.ToString();
        defLabel.text = GameManager.myChara.info.def.ToString();
        // Rates are shown as whole percentages: a defRate of 0.25 shows 25%, and an atkSpeed of
        // 1.2 shows 120%.
        defRateLabel.text = (GameManager.myChara.info.defRate * 100).ToString("f0") + "%";
        hpLabel.text = GameManager.myChara.info.hp.ToString("f0") + "/" + GameManager.myChara.info.maxHp;
        spLabel.text = GameManager.myChara.info.shield.ToString("f0") + "/" + GameManager.myChara.info.maxShield;
        movSpdLabel.text = GameManager.myChara.info.movSpeed.ToString();
        atkSpdLabel.text = (GameManager.myChara.info.atkSpeed * 100).ToString("f0") + "%";

        spBar.rate = GameManager.myChara.info.shieldRate;
        hpBar.rate = GameManager.myChara.info.hpRate;
        spRevLabel.text = GameManager.myChara.info.shieldRevSpeed.ToString("f0") + "/s";
    }

    public static MenuPanel Create(PanelCtl parent = null)
    {
        return Create<MenuPanel>(parent);
    }

    void Update()
    {
        // While lockState is set, all navigation below is skipped.
        if (lockState) return;
        if (GameManager.player1Ctl.KeyDownOnce(KeyEnum.Up))
        {
            group.PageUp();
            // Every move calls Chose again, so on the weapon tab moving the cursor changes the
            // equipped weapon.
            if(group.itemList.Count > 0) Chose(group.preChose.itemInfo.itemBase);
        }
        if (GameManager.player1Ctl.KeyDownOnce(KeyEnum.Down))
        {
            group.PageDown();
            if (group.itemList.Count > 0) Chose(group.preChose.itemInfo.itemBase);
        }

        if (GameManager.player1Ctl.KeyDownOnce(KeyEnum.Left))
        {
            group.Last();
            if (group.itemList.Count > 0) Chose(group.preChose.itemInfo.itemBase);
        }
        if (GameManager.player1Ctl.KeyDownOnce(KeyEnum.Right))
        {
            group.Next();
            if (group.itemList.Count > 0) Chose(group.preChose.itemInfo.itemBase);
        }
    }

    public void SwapToOrnament()
    {
        group.Clear();
        type = Type.Ornament;
        foreach (CharaCtl.EquipInfo equipInfo in GameManager.myChara.ornamentList)
        {
            // Equipment is shown as single-count ItemInfo entries built from each item base.
            ItemUICtl.Create(itemRoot, new ItemInfo(equipInfo.itemBase, 1), group);
        }
        if (group.itemList.Count > 0)
        {
            Chose(group.preChose.itemInfo.itemBase);
        }
        else
        {
            desLabel.text = string.Empty;
        }
    }

    public void SwapToEquip()
    {
        group.Clear();
        type = Type.Equip;
        foreach (CharaCtl.EquipInfo equipInfo in GameManager.myChara.equipList)
        {
            ItemUICtl.Create(itemRoot, new ItemInfo(equipInfo.itemBase, 1), group);
        }
        if (group.itemList.Count > 0)
        {
            Chose(group.preChose.itemInfo.itemBase);
        }
        else
        {
            desLabel.text = string.Empty;
        }
    }
    public void SwapToWepon()
    {
        group.Clear();
        foreach(CharaCtl.EquipInfo equipInfo in GameManager.myChara.weponList)
        {
            ItemUICtl.Create(itemRoot, new ItemInfo(equipInfo.itemBase, 1), group);
        }
        if (group.itemList.Count > 0)
        {
            Chose(group.preChose.itemInfo.itemBase);
        }
        else
        {
            desLabel.text = string.Empty;
        }

        // type is set after the first Chose. Coming from another tab, the first weapon's
        // description is therefore shown without equipping it; only later moves equip.
        type = Type.Wepon;
    }

    public void SwapToItems()
    {
        group.Clear();
        type = Type.Item;
        foreach(ItemUICtl itemUI in GameManager.myChara.backpackCtl.itemList)
        {
            // Menu slots reuse the backpack slots' ItemInfo, so names and counts match the
            // backpack.
            ItemUICtl.Create(itemRoot, itemUI.itemInfo, group);
        }
        if (group.itemList.Count > 0)
        {
            Chose(group.preChose.itemInfo.itemBase);
        }
        else
        {
            desLabel.text = string.Empty;
        }
    }

    public void Settings()
    {
        KeyConfigPanelCtl.Create(this);
    }

    public void Chose(ItemBase itemBase)
    {
        desLabel.text = itemBase.CallDescription(GameManager.myChara);
        if(type == Type.Wepon)
        {
            CharaCtl charaCtl = GameManager.myChara;
            // group.index matches weponList because SwapToWepon creates one slot per weapon in
            // list order.
            CharaCtl.EquipInfo wepon = charaCtl.weponList[group.index];
            if(charaCtl.lastWepon != null)
            {
                // The previously chosen weapon is removed from the character before the new one is
                // worn and recorded as lastWepon.
                charaCtl.lastWepon.Remove(charaCtl);
            }
            charaCtl.lastWepon = wepon;
            wepon.Wear(charaCtl);
            charaCtl.modelPrefix = wepon.modelPrefix;
            charaCtl.aniPlayer.SetDefault(wepon.modelPrefix + "Idle");
            charaCtl.uiBindCtl.SwapWeponUI(group.index, wepon);
            charaCtl.WearEquipRecall(wepon);
            // Labels are rebuilt after the weapon change.
            RenewInfo();
        }
    }

    public void ResumeGame()
    {
        // Both the game's world time scale and Unity's Time.timeScale go back to 1 before the
        // panel returns.
        Game.worldTimeScale = 1;
        Time.timeScale = 1;
        Return();
    }

    public void BackToTitle()
    {
        Game.worldTimeScale = 1;
        Time.timeScale = 1;

        // Each piece of the running game is torn down only if its last-instance reference is set.
        if(BattlePanelCtl.lastBattlePanel != null)
        {
            BattlePanelCtl.lastBattlePanel.CallDestroy();
        }
        if(MapPanelCtl.lastMapPanelCtl != null)
        {
            MapPanelCtl.lastMapPanelCtl.CallDestroy();
        }
        if (SceneCtl.lastSceneCtl != null)
        {
            Destroy(SceneCtl.lastSceneCtl.gameObject);
        }
        if (MapNodeCtl.lastSummonCircle != null)
        {
            Destroy(MapNodeCtl.lastSummonCircle.gameObject);
        }

        if(BroadcastFind.instance != null)
        {
            BroadcastFind.instance.ToClose();
        }
        BroadcastFind.hasCreateRoom = false;

        if (GameManager.instance.client != null)
        {
            // Each connection is closed before its disconnect handler is cleared.
            GameManager.instance.client.Close();
            GameManager.instance.client.disconnectedEvent = null;
        }
        if (GameManager.instance.server != null)
        {
            GameManager.instance.server.Close();
            GameManager.instance.server.disconnectedEvent = null;
        }
        if(GameManager.instance.udpCommunicator != null)
        {
            GameManager.instance.udpCommunicator.Close();
        }
        // Mode, game state and the player dictionary are reset before the title panel is created.
        GameManager.mode = GameManager.Mode.None;
        GameManager.gameState = GameManager.GameState.None;
        GameManager.instance.playerDic.Clear();
        TitlePanelCtl.Create();
        Return();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Releases the action lock set in OnAwake whenever the panel is destroyed.
        GameManager.myChara.actionLock = false;
    }

}
