/*
 * Wraps one body-part sprite renderer, caching its object name and mirroring it horizontally to
 * match the facing direction.
 */
using UnityEngine;

/// <summary>
/// 角色身体部件
/// </summary>
public class PartInfo
{
    public string name;
    public SpriteRenderer render;

    public PartInfo(SpriteRenderer render)
    {
        this.render = render;
        name = render.gameObject.name;
    }

    public Transform transform
    {
        get { return render.transform; }
    }

    /// <summary>
    /// 按朝向翻转部件
    /// </summary>
    public void Face(int faceRate)
    {
        // A negative faceRate flips the sprite; zero and positive values leave it unflipped.
        render.flipX = faceRate < 0;
    }
}
