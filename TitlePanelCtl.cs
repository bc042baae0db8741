/*
 * Title screen: Create sets GameManager to the Title state and builds the panel; StartGame opens
 * the battle panel, then calls Return on this one.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 标题面板：开始游戏按钮打开单机战斗
/// </summary>
public class TitlePanelCtl : PanelCtl
{
    public Text startBtnLabel;

    public override void OnAwake()
    {
        startBtnLabel.text = GameManager.languagePack.uiInfo.Get("StartBtn");
    }

    public static TitlePanelCtl Create()
    {
        GameManager.gameState = GameManager.GameState.Title;
        return Create<TitlePanelCtl>();
    }

    /// <summary>
    /// 按钮：开始单机战斗并关闭标题
    /// </summary>
    public void StartGame()
    {
        BattlePanelCtl.Create();
        Return();
    }
}
