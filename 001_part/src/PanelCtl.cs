using System.Linq;
using UnityEngine;
using UnityEngine.UI;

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
    bool closing;

    /// <summary>A prefab text "$Key" is the language pack's uiInfo text of Key.</summary>
    const string languageMark = "$";

    /// <summary>Opens Resources/UI/(T's name) under GameManager.uiRoot; parent stays locked while it is open.</summary>
    public static T Create<T>(PanelCtl parent = null, EventInfo returnEvent = null, EventInfo closeEvent = null) where T : PanelCtl
    {
        T panel = Game.Instantiate<T>(Game.UIObj(typeof(T).Name));
        panel.parentPanel = parent;
        panel.returnEvent = returnEvent;
        panel.closeEvent = closeEvent;
        panel.Localize();
        if (parent != null)
        {
            parent.lockState = true;
        }
        return panel;
    }

    /// <summary>The panel on top: the newest open panel that is not locked.</summary>
    public static PanelCtl TopPanel()
    {
        return FindObjectsOfType<PanelCtl>().LastOrDefault(p => !p.lockState && !p.closing);
    }

    /// <summary>Closes this panel: unlocks the parent, invokes returnEvent (param: this panel).</summary>
    public void Return()
    {
        if (closing) return;
        closing = true;
        UnlockParent();
        if (returnEvent != null)
        {
            returnEvent.Invoke(this);
        }
        Destroy(gameObject);
    }

    void Localize()
    {
        if (GameManager.languagePack == null) return;
        foreach (Text text in GetComponentsInChildren<Text>())
        {
            if (text.text != null && text.text.StartsWith(languageMark))
            {
                text.text = GameManager.languagePack.uiInfo.Get(text.text.Substring(languageMark.Length));
            }
        }
    }

    protected virtual void OnDestroy()
    {
        closing = true;
        if (closeEvent != null)
        {
            closeEvent.Invoke(this);
        }
        UnlockParent();
    }

    /// <summary>Unlocks the parent unless another of its panels is still open over it.</summary>
    void UnlockParent()
    {
        if (parentPanel == null) return;
        if (!FindObjectsOfType<PanelCtl>().Any(p => p != this && !p.closing && p.parentPanel == parentPanel))
        {
            parentPanel.lockState = false;
        }
    }
}
