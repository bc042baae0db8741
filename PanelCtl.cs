/*
 * Panels stack through parent links. Create instantiates the prefab named after the panel type
 * under the UI root, records the parent and callbacks, and locks the parent. Any destruction, by
 * Return or otherwise, fires closeEvent and unlocks the parent; only Return fires returnEvent, and
 * it does so before destroying.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// 面板基类：Create打开以类型命名的UI预制体并锁定父面板，Return关闭并交还控制
/// </summary>
public class PanelCtl : MonoScriptBase
{
    /// <summary>
    /// 有别的面板开在其上：不接受输入
    /// </summary>
    public bool lockState;

    PanelCtl parentPanel;
    EventInfo returnEvent;
    EventInfo closeEvent;

    /// <summary>
    /// 在GameManager.uiRoot下打开Resources/UI/(T的类名)；打开期间parent保持锁定
    /// </summary>
    public static T Create<T>(PanelCtl parent = null, EventInfo returnEvent = null, EventInfo closeEvent = null) where T : PanelCtl
    {
        T panel = Game.Instantiate<T>(Game.UIObj(typeof(T).Name));
        panel.parentPanel = parent;
        panel.returnEvent = returnEvent;
        panel.closeEvent = closeEvent;
        if (parent != null)
        {
            parent.lockState = true;
        }
        return panel;
    }

    /// <summary>
    /// 最上层面板：最新打开且未锁定的面板
    /// </summary>
    public static PanelCtl TopPanel()
    {
        // Null when no panel exists or every panel is locked.
        return FindObjectsOfType<PanelCtl>().LastOrDefault(p => !p.lockState);
    }

    /// <summary>
    /// 关闭本面板：调用returnEvent（参数为本面板）；销毁后解锁父面板
    /// </summary>
    public void Return()
    {
        if (returnEvent != null)
        {
            returnEvent.Invoke(this);
        }
        Destroy(gameObject);
    }

    protected virtual void OnDestroy()
    {
        if (closeEvent != null)
        {
            closeEvent.Invoke(this);
        }
        if (parentPanel != null)
        {
            parentPanel.lockState = false;
        }
    }
}
