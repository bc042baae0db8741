using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 数值条（血条、盾条）：填充比例、颜色与透明度，可跟随碰撞体
/// </summary>
public class ValueBarCtl : MonoBehaviour
{
    /// <summary>The bar's fill (fillAmount = rate).</summary>
    public Image fillImage;
    public Image backGroundImage;
    /// <summary>Fill colours from full ([0]) to empty (last).</summary>
    public Color[] gradientColors = { Color.white };

    float _rate = 1;
    /// <summary>The fill, 0..1.</summary>
    public float rate
    {
        get { return _rate; }
        set
        {
            _rate = Mathf.Clamp01(value);
            if (fillImage != null) fillImage.fillAmount = _rate;
        }
    }

    float _alpha = 1;
    /// <summary>The alpha of all its graphics (callers fade it).</summary>
    public float alpha
    {
        get { return _alpha; }
        set
        {
            _alpha = value;
            RenewColor();
        }
    }

    UIBindCtl _bindCtl;
    /// <summary>Follows a collider (null for a bar inside a panel).</summary>
    public UIBindCtl bindCtl { get { if (_bindCtl == null) { _bindCtl = GetComponent<UIBindCtl>(); } return _bindCtl; } }

    /// <summary>Instantiates the UI prefab prefabName.</summary>
    public static ValueBarCtl Create(string prefabName)
    {
        return Game.Instantiate<ValueBarCtl>(Game.UIObj(prefabName));
    }

    public void Update()
    {
        if (bindCtl != null)
        {
            bindCtl.Renew();
        }
        if (fillImage != null)
        {
            fillImage.fillAmount = _rate;
        }
        RenewColor();
    }

    void RenewColor()
    {
        float a = Mathf.Clamp01(_alpha);
        foreach (Graphic graphic in GetComponentsInChildren<Graphic>())
        {
            Color color = graphic == fillImage ? FillColor() : graphic.color;
            color.a = a;
            graphic.color = color;
        }
    }

    /// <summary>The gradient's colour at the fill rate.</summary>
    Color FillColor()
    {
        if (gradientColors.Length == 1) return gradientColors[0];
        float pos = (1 - _rate) * (gradientColors.Length - 1);
        int index = Mathf.Min(Mathf.FloorToInt(pos), gradientColors.Length - 2);
        return Color.Lerp(gradientColors[index], gradientColors[index + 1], pos - index);
    }
}
