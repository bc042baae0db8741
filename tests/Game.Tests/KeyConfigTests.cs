/*
 * Checks the saving, loading and editing of the key bindings. Game.PSM("Game") is read as the
 * stored state, GameManager.player1Ctl and player2Ctl as the bindings in use, and
 * KeyConfigPanelCtl as the settings panel. Restarting with World.Start(Game.saveFolder) shows what
 * survives a restart. The panel tests go through the menu: Escape opens it, then the Settings
 * button opens the key panel, and row edits are confirmed with Ok, thrown away with Return, or
 * replaced on screen with Default.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using KeyInfo = KeyConfigPanelCtl.KeyInfo;

public class KeyConfigTests
{
    static List<KeyInfo> Saved()
    {
        // IsType needs exactly a List<KeyInfo>, so a stored value of any other type fails here.
        return Assert.IsType<List<KeyInfo>>(Game.PSM("Game").Get("Player1_KeyConfig"));
    }

    static KeyConfigPanelCtl OpenSettings()
    {
        World.Key(KeyCode.Escape);
        World.Click("Settings");
        // The settings panel must end up as the top panel.
        return Assert.IsType<KeyConfigPanelCtl>(PanelCtl.TopPanel());
    }

    static KeyBtnCfgCtl[] Rows(KeyConfigPanelCtl panel)
    {
        return panel.btnRoot.GetComponentsInChildren<KeyBtnCfgCtl>();
    }

    /// <summary>A fresh save folder whose Player1_KeyConfig has Right on F; the game restarted on it.</summary>
    static void StartWithRightOnF()
    {
        World.Start();
        List<KeyInfo> list = Saved();
        // Index 3 is the Right row, which is D by default.
        list[3] = new KeyInfo("Right", KeyCode.F);
        Game.PSM("Game").Set("Player1_KeyConfig", list);
        // Passing the same save folder makes the restart read the list that was just stored.
        World.Start(Game.saveFolder);
        World.Run(World.frame);
    }

    [Fact]
    public void LoadSavesTheDefaultsWhenMissingAndAppliesTheSavedBindingAfterARestart()
    {
        World.Start();
        World.Run(World.frame);
        // Twelve key names are known, but the saved Player 2 list holds eleven entries.
        Assert.Equal(12, KeySetting.nameEnumDic.Count);
        Assert.Equal(KeyConfigPanelCtl.Player1keyList, Saved());
        Assert.Equal(KeyCode.D, (KeyCode)Saved()[3].keyCode);
        Assert.Equal(11, Assert.IsType<List<KeyInfo>>(Game.PSM("Game").Get("Player2_KeyConfig")).Count);
        Assert.Equal(KeyCode.D, GameManager.player1Ctl.GetKeyCode(KeyEnum.Right));
        Assert.Equal(KeyCode.RightArrow, GameManager.player2Ctl.GetKeyCode(KeyEnum.Right));

        StartWithRightOnF();
        Assert.Equal(KeyCode.F, GameManager.player1Ctl.GetKeyCode(KeyEnum.Right));
        // Only Right changes: the other player 1 keys and player 2's Right keep their defaults.
        Assert.Equal(KeyCode.J, GameManager.player1Ctl.GetKeyCode(KeyEnum.AttackA));
        Assert.Equal(KeyCode.RightArrow, GameManager.player2Ctl.GetKeyCode(KeyEnum.Right));

        //存档里写着别的类型时不生成它
        Game.PSM("Game").Set("Player1_KeyConfig", new System.Text.StringBuilder("F"));
        // Set accepts the StringBuilder; only reading it back throws.
        Assert.Throws<System.NotSupportedException>(() => Game.PSM("Game").Get("Player1_KeyConfig"));
    }

    [Fact]
    public void RowShowsItsKeyTakesTheNextKeyDownAndCancelChangesNothing()
    {
        World.StartBattle();
        KeyConfigPanelCtl panel = OpenSettings();
        Assert.Equal(new[] { "OK", "Cancel", "Default" }, new[] { panel.okBtnLabel.text, panel.cancelBtnLabel.text, panel.defaultBtnLabel.text });
        KeyBtnCfgCtl[] rows = Rows(panel);
        Assert.Equal(KeyConfigPanelCtl.Player1keyList.Select(k => k.keyName), rows.Select(r => r.keyName));
        // The rows are placed 38 units apart, starting at -20. Row 0 sits at -20 and row 6 at
        // -248.
        Assert.Equal(Enumerable.Range(0, 12).Select(i => -20f - 38 * i), rows.Select(r => r.rectTrans.anchoredPosition.y));
        Assert.Equal("Attack A (sword)", rows[6].keyNameLabel.text);
        Assert.Equal("J", rows[6].keyCodeLabel.text);

        rows[6].KeyChose();
        World.Run(0.5f);
        // Choosing a row opens a KeyChosePanelCtl on top. The next key pressed closes it and
        // changes that row only.
        Assert.IsType<KeyChosePanelCtl>(PanelCtl.TopPanel());
        World.Key(KeyCode.H);
        Assert.Same(panel, PanelCtl.TopPanel());
        Assert.Equal(KeyCode.H, rows[6].keyCode);
        Assert.Equal("H", rows[6].keyCodeLabel.text);

        World.Click("Return");
        Assert.IsType<MenuPanel>(PanelCtl.TopPanel());
        // Return leaves the default list, the saved list and the live binding on J.
        Assert.Equal(KeyCode.J, (KeyCode)KeyConfigPanelCtl.Player1keyList[6].keyCode);
        Assert.Equal(KeyCode.J, (KeyCode)Saved()[6].keyCode);
        Assert.Equal(KeyCode.J, GameManager.player1Ctl.GetKeyCode(KeyEnum.AttackA));
    }

    [Fact]
    public void OkSavesAndAppliesTheRowsAtOnce()
    {
        CharaCtl amy = World.StartBattle();
        KeyConfigPanelCtl panel = OpenSettings();
        Rows(panel)[3].KeyChose();
        // One frame passes so the chooser is open before F is pressed.
        World.Run(World.frame);
        World.Key(KeyCode.F);
        World.Click("Ok");
        Assert.IsType<MenuPanel>(PanelCtl.TopPanel());
        Assert.Equal(KeyCode.F, (KeyCode)KeyConfigPanelCtl.Player1keyList[3].keyCode);
        Assert.Equal(KeyConfigPanelCtl.Player1keyList, Saved());

        World.Click("ResumeGame");
        float x = amy.transform.position.x;
        World.Key(KeyCode.D, 0.3f);
        // After OK, D no longer moves Amy, while F moves her more than 0.5 in 0.3 seconds.
        Assert.Equal(x, amy.transform.position.x);
        World.Key(KeyCode.F, 0.3f);
        Assert.True(amy.transform.position.x > x + 0.5f);
    }

    [Fact]
    public void DefaultShowsTheDefaultKeysWithoutSavingOrApplyingThem()
    {
        StartWithRightOnF();
        World.Click("StartGame");
        KeyConfigPanelCtl panel = OpenSettings();
        Assert.Equal("F", Rows(panel)[3].keyCodeLabel.text);

        World.Click("Default");
        // Default rebuilds the same 12 rows showing D. The saved list and the live binding stay on
        // F.
        Assert.Equal(12, Rows(panel).Length);
        Assert.Equal("D", Rows(panel)[3].keyCodeLabel.text);
        Assert.Equal(KeyCode.F, (KeyCode)Saved()[3].keyCode);
        Assert.Equal(KeyCode.F, GameManager.player1Ctl.GetKeyCode(KeyEnum.Right));
    }
}
