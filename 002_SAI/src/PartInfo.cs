using UnityEngine;

/// <summary>
/// 角色身体部件
/// </summary>
public class PartInfo
{
    public string name;
    public SpriteRenderer render;
    /// <summary>
    /// 朝右时的本地位置
    /// </summary>
    public Vector3 orgLocalPosition;

    public PartInfo(SpriteRenderer render)
    {
        this.render = render;
        name = render.gameObject.name;
        orgLocalPosition = render.transform.localPosition;
    }

    public Transform transform
    {
        get { return render != null ? render.transform : null; }
    }

    /// <summary>
    /// 按朝向翻转部件
    /// </summary>
    public void Face(int faceRate)
    {
        if (render == null)
        {
            return;
        }
        Vector3 pos = orgLocalPosition;
        pos.x *= faceRate;
        render.transform.localPosition = pos;
        render.flipX = faceRate < 0;
    }
}
