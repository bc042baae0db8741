using System.Linq;
using UnityEngine;

/// <summary>
/// 面板基类：Create打开以类型命名的UI预制体并锁定父面板，Return关闭并交还控制
/// </summary>
public class PanelCtl : MonoScriptBase
{
    /// <summary>Another panel is open over this one: it takes no input.</summary>
    public bool lockState;

    PanelCtl parentPanel;
    EventInfo returnEvent;
    EventInfo closeEvent;

    /// <summary>Opens Resources/UI/(T's name) under GameManager.uiRoot; parent stays locked while it is open.</summary>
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

    /// <summary>The panel on top: the newest open panel that is not locked.</summary>
    public static PanelCtl TopPanel()
    {
        return FindObjectsOfType<PanelCtl>().LastOrDefault(p => !p.lockState);
    }

    /// <summary>Closes this panel: invokes returnEvent (param: this panel); the parent is unlocked when it is gone.</summary>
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
