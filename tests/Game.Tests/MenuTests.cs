/*
 * Covers the pause menu opened with Escape during a battle: it stops time, shows Amy's stats and
 * tabs of icons, lets the direction keys move the selection, wears a chosen weapon at once, and
 * resumes or returns to the title. OpenMenu gives the MenuPanel on top together with Amy, and
 * Icons reads the ItemUICtl children of the shown tab in order. Tabs are switched with World.Click
 * on button names, and time is advanced with World.Run.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
    static MenuPanel OpenMenu(out CharaCtl amy)
    {
        amy = World.StartBattle();
        World.Key(KeyCode.Escape);
        return Assert.IsType<MenuPanel>(PanelCtl.TopPanel());
    }

    static ItemUICtl[] Icons(MenuPanel menu)
    {
        return menu.itemRoot.GetComponentsInChildren<ItemUICtl>();
    }

    [Fact]
    public void MenuStopsTheWorldAndListsEachTab()
    {
        MenuPanel menu = OpenMenu(out CharaCtl amy);
        // With the menu open, both the game's world scale and Time.timeScale are 0, and Amy is
        // locked.
        Assert.Equal(0, Game.worldTimeScale);
        Assert.Equal(0, Time.timeScale);
        Assert.True(amy.actionLock);
        // The hp is rounded with "f0": 95.6 of 100, for example, would read "96/100".
        Assert.Equal(amy.info.hp.ToString("f0") + "/" + amy.info.maxHp, menu.hpLabel.text);
        Assert.Equal(amy.info.atk.ToString(), menu.dmgLabel.text);

        Assert.Equal(new[] { "IronSword", "HuntingKnife", "SteelDagger" }, Icons(menu).Select(i => i.itemInfo.name));
        Assert.Contains("IronSword", menu.desLabel.text);
        World.Click("SwapToEquip");
        Assert.Equal("LeatherArmor", Icons(menu).Single().itemInfo.name);
        World.Click("SwapToItems");
        ItemUICtl[] items = Icons(menu);
        // The items tab lists the backpack's items in the backpack's order. The seventh icon sits
        // at (0, -64).
        Assert.Equal(amy.backpackCtl.itemList.Select(i => i.itemInfo), items.Select(i => i.itemInfo));
        Assert.Equal(new Vector2(0, -64), items[6].rectTrs.anchoredPosition);
        Assert.Equal("3", items[0].text.text);
        Assert.True(items[0].numObj.activeSelf);
        // The count is shown for the first item and hidden for OldKey.
        Assert.False(items.Single(i => i.itemInfo.name == "OldKey").numObj.activeSelf);
        World.Run(0.5f);
        // After half a second, the chosen first icon is drawn larger than the second.
        Assert.True(items[0].transform.localScale.x > items[1].transform.localScale.x);

        amy.ornamentList.Clear();
        World.Click("SwapToOrnament");
        Assert.Empty(Icons(menu));
        // An empty tab shows no icons and clears the description.
        Assert.Equal(string.Empty, menu.desLabel.text);
    }

    [Fact]
    public void DirectionKeysWrapAndStopAtTheEnds()
    {
        MenuPanel menu = OpenMenu(out _);
        World.Click("SwapToItems");
        ItemUIGroup group = Icons(menu)[0].group;
        Assert.Equal(7, group.itemList.Count);
        (KeyCode key, int index)[] steps =
        {
            (KeyCode.A, 6), (KeyCode.D, 0), (KeyCode.W, 0), (KeyCode.D, 1), (KeyCode.S, 6), (KeyCode.S, 6), (KeyCode.W, 0),
        };
        foreach ((KeyCode key, int index) in steps)
        {
            World.Key(key);
            Assert.Equal(index, group.index);
            // Each move must also show the chosen item's name in the description.
            Assert.Contains(group.preChose.itemInfo.name, menu.desLabel.text);
        }
    }

    [Fact]
    public void ChosenWeaponIsWornAtOnce()
    {
        MenuPanel menu = OpenMenu(out CharaCtl amy);
        float swordAtk = amy.info.atk;
        World.Key(KeyCode.D);
        Assert.Same(amy.weponList[1], amy.lastWepon);
        Assert.Equal("Knife", amy.modelPrefix);
        Assert.Equal("KnifeIdle", amy.aniPlayer.preAniName);
        Assert.Equal(1, amy.uiBindCtl.weponGroup.index);
        // The knife's 6 replaces the sword's 8, so atk drops by 2, and the damage label follows.
        Assert.Equal(swordAtk - 8 + 6, amy.info.atk);
        Assert.Equal(amy.info.atk.ToString(), menu.dmgLabel.text);
        World.Click("SwapToEquip");
        // Switching tabs does not change the worn weapon.
        Assert.Same(amy.weponList[1], amy.lastWepon);
        World.Click("SwapToWepon");
        World.Key(KeyCode.A);
        Assert.Same(amy.weponList[2], amy.lastWepon);
        // A picks the third weapon, whose 5 replaces the sword's 8.
        Assert.Equal(swordAtk - 8 + 5, amy.info.atk);
    }

    [Fact]
    public void ResumeLetsTimeRunAndAmyAct()
    {
        OpenMenu(out CharaCtl amy);
        World.Key(KeyCode.J);
        // While the menu is open, J starts no attack.
        Assert.Equal("SwordIdle", amy.aniPlayer.preAniName);
        World.Click("ResumeGame");
        Assert.Null(Object.FindObjectOfType<MenuPanel>());
        Assert.Equal(1, Game.worldTimeScale);
        Assert.Equal(1, Time.timeScale);
        Assert.False(amy.actionLock);
        World.Key(KeyCode.J);
        Assert.NotEqual("SwordIdle", amy.aniPlayer.preAniName);
    }

    [Fact]
    public void BackToTitleEndsTheBattleAndTitleStartsANewOne()
    {
        OpenMenu(out CharaCtl amy);
        // A second character is spawned so the cleanup covers more than Amy.
        World.Spawn("Slime", 3);
        World.Click("BackToTitle");
        World.Run(World.frame);
        Assert.Null(BattlePanelCtl.lastBattlePanel);
        Assert.Null(SceneCtl.lastSceneCtl);
        Assert.Empty(CharaCtl.charaList);
        Assert.Empty(Object.FindObjectsOfType<ItemUICtl>());
        Assert.Equal(GameManager.Mode.None, GameManager.mode);
        // Leaving for the title sets timeScale back to 1, even though the menu had stopped it.
        Assert.Equal(1, Time.timeScale);
        Assert.IsType<TitlePanelCtl>(PanelCtl.TopPanel());

        World.Click("StartGame");
        World.Run(0.1f);
        Assert.NotNull(BattlePanelCtl.lastBattlePanel);
        // Starting again makes a new Amy, and she is the only character.
        Assert.NotSame(amy, GameManager.myChara);
        Assert.Single(CharaCtl.charaList);
    }

    [Fact]
    public void BackpackKeyOpensTheRingAndClosesIt()
    {
        CharaCtl amy = World.StartBattle();
        BackpackUICtl backpack = amy.backpackCtl;
        Assert.Equal(7, backpack.itemList.Count);
        Assert.Equal("4", backpack.itemList[6].text.text);
        World.Key(KeyCode.I);
        World.Run(1);
        for (int i = 0; i < backpack.itemList.Count; i++)
        {
            Vector2 p = backpack.itemList[i].rectTrs.anchoredPosition;
            // Each item's target is on a ring at i * 360 / 7 degrees, so item 1 is at about 51.43
            // degrees, at backpack.distance. The target's x and z are compared with the icon's x
            // and y, to within 0.5.
            Vector3 target = Vector3.zero.CenteringOnPositionRayToPoint(i * 360f / 7, backpack.distance);
            Assert.True(Vector2.Distance(p, new Vector2(target.x, target.z)) < 0.5f, i + ": " + p);
        }
        World.Key(KeyCode.I);
        World.Run(1);
        Assert.All(backpack.itemList, i => Assert.True(i.rectTrs.anchoredPosition.magnitude < 0.5f));
    }
}
