using UnityEngine;

/// <summary>
/// 绑定UI：每帧跟随bind碰撞体的顶部；角色的HUD还显示武器栏
/// </summary>
public class UIBindCtl : MonoBehaviour
{
    /// <summary>
    /// UI跟随的碰撞体（其包围盒顶部）
    /// </summary>
    public Collider bind;
    /// <summary>
    /// 高出bind顶部的高度
    /// </summary>
    public float height;
    /// <summary>
    /// 武器栏的父节点（仅HUD）
    /// </summary>
    public Transform weponRoot;
    /// <summary>
    /// 武器栏；选中的一格高亮
    /// </summary>
    public ItemUIGroup weponGroup = new ItemUIGroup { widthCount = 3, delta = new Vector2(48, 0) };

    void Update()
    {
        Bounds bounds = bind.bounds;
        // Top centre of the box: center y 1, extents y 0.5 and height 0.3 put the UI at y 1.8.
        transform.position = new Vector3(bounds.center.x, bounds.max.y + height, bounds.center.z);
    }

    /// <summary>
    /// 高亮第index格武器栏并在其中显示该武器图标
    /// </summary>
    public void SwapWeponUI(int index, CharaCtl.EquipInfo equipInfo)
    {
        weponGroup.index = index;
        weponGroup.SwapIcon(index, Game.Spt("Icon/Item@" + equipInfo.equipName));
    }
}
