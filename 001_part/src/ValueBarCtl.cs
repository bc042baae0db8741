using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 数值条（血条、盾条）：填充比例、颜色与透明度，可跟随碰撞体
/// </summary>
public class ValueBarCtl : MonoBehaviour
{
    /// <summary>The bar's fill (fillAmount = rate, colour gradientColors[0]).</summary>
    public Image fillImage;
    public Image backGroundImage;
    public Color[] gradientColors = { Color.white };
    /// <summary>The fill, 0..1.</summary>
    public float rate = 1;
    /// <summary>The alpha of all its graphics (callers fade it).</summary>
    public float alpha = 1;

    /// <summary>Follows a collider (null for a bar inside a panel).</summary>
    public UIBindCtl bindCtl { get { return GetComponent<UIBindCtl>(); } }

    /// <summary>Instantiates the UI prefab prefabName.</summary>
    public static ValueBarCtl Create(string prefabName)
    {
        return Game.Instantiate<ValueBarCtl>(Game.UIObj(prefabName));
    }

    /// <summary>Shows rate, colour and alpha (callers also call it at once after setting a bar up).</summary>
    public void Update()
    {
        fillImage.fillAmount = rate;
        foreach (Graphic graphic in GetComponentsInChildren<Graphic>())
        {
            Color color = graphic == fillImage ? gradientColors[0] : graphic.color;
            color.a = Mathf.Clamp01(alpha);
            graphic.color = color;
        }
    }
}
