/*
 * A panel that polls every KeyCode each frame. On the first key pressed it passes that key to
 * onChosen and closes through Return, which unlocks the panel it opened over.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 选择按键面板：等待下一个按下的键，交给onChosen后关闭
/// </summary>
public class KeyChosePanelCtl : PanelCtl
{
    public Text hintLabel;

    EventInfo onChosen;

    static readonly KeyCode[] keyCodes = (KeyCode[])Enum.GetValues(typeof(KeyCode));

    public override void OnAwake()
    {
        hintLabel.text = GameManager.languagePack.uiInfo.Get("PressKey");
    }

    /// <summary>
    /// 在最上层面板上打开（锁定它）；onChosen的调用参数0为按键
    /// </summary>
    public static KeyChosePanelCtl Create(EventInfo onChosen)
    {
        KeyChosePanelCtl panel = Create<KeyChosePanelCtl>(TopPanel());
        panel.onChosen = onChosen;
        return panel;
    }

    void Update()
    {
        foreach (KeyCode keyCode in keyCodes)
        {
            if (Input.GetKeyDown(keyCode))
            {
                // Stops at the first match, in enum order, so only one key is reported even when
                // several go down together.
                onChosen.Invoke(keyCode);
                Return();
                return;
            }
        }
    }
}
