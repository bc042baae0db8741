/// <summary>
/// 地图面板：存活时为lastMapPanelCtl
/// </summary>
public class MapPanelCtl : PanelCtl
{
    public static MapPanelCtl lastMapPanelCtl;

    public override void OnAwake()
    {
        lastMapPanelCtl = this;
    }

    /// <summary>
    /// Destroys the panel without calling Return, so returnEvent is skipped; OnDestroy still fires
    /// closeEvent and unlocks the parent.
    /// </summary>
    public void CallDestroy()
    {
        Destroy(gameObject);
    }
}
