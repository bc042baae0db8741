using UnityEngine;

/// <summary>
/// 绑定UI：每帧跟随bind碰撞体的顶部；角色的HUD还显示武器栏
/// </summary>
public class UIBindCtl : MonoBehaviour
{
    /// <summary>The collider the UI follows (its bounds' top).</summary>
    public Collider bind;
    /// <summary>Height above the top of bind.</summary>
    public float height;
    /// <summary>Parent of the weapon slots (HUD only).</summary>
    public Transform weponRoot;
    /// <summary>The weapon slots; the chosen one lights.</summary>
    public ItemUIGroup weponGroup = new ItemUIGroup { widthCount = 3, delta = new Vector2(48, 0) };

    void Update()
    {
        Bounds bounds = bind.bounds;
        transform.position = new Vector3(bounds.center.x, bounds.max.y + height, bounds.center.z);
    }

    /// <summary>Lights the weapon slot index and shows that weapon's icon in it.</summary>
    public void SwapWeponUI(int index, CharaCtl.EquipInfo equipInfo)
    {
        weponGroup.index = index;
        weponGroup.SwapIcon(index, Game.Spt("Icon/Item@" + equipInfo.equipName));
    }
}
