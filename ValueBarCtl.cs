/*
 * Shows a fill ratio as a UI bar: callers set rate, alpha and gradientColors, and Update pushes
 * them into every child graphic; Create instantiates one from a named UI prefab.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 数值条（血条、盾条）：填充比例、颜色与透明度，可跟随碰撞体
/// </summary>
public class ValueBarCtl : MonoBehaviour
{
    /// <summary>
    /// 填充图（fillAmount = rate，颜色gradientColors[0]）
    /// </summary>
    public Image fillImage;
    public Image backGroundImage;
    public Color[] gradientColors = { Color.white };
    /// <summary>
    /// 填充比例，0..1
    /// </summary>
    public float rate = 1;
    /// <summary>
    /// 所有图形的透明度（由调用方渐变）
    /// </summary>
    public float alpha = 1;

    /// <summary>
    /// 跟随碰撞体（面板内的条为null）
    /// </summary>
    public UIBindCtl bindCtl { get { return GetComponent<UIBindCtl>(); } }

    public static ValueBarCtl Create(string prefabName)
    {
        return Game.Instantiate<ValueBarCtl>(Game.UIObj(prefabName));
    }

    /// <summary>
    /// 显示比例、颜色与透明度（调用方设好条后也立即调用一次）
    /// </summary>
    public void Update()
    {
        fillImage.fillAmount = rate;
        foreach (Graphic graphic in GetComponentsInChildren<Graphic>())
        {
            // The fill takes gradientColors[0], so that array must not be empty; every other
            // graphic, the background included, keeps its own RGB and gets only the clamped alpha,
            // e.g. alpha 1.4 is written as 1.
            Color color = graphic == fillImage ? gradientColors[0] : graphic.color;
            color.a = Mathf.Clamp01(alpha);
            graphic.color = color;
        }
    }
}
