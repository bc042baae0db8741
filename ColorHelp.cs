/*
 * Maps a few named colours to Color values built from 0–255 channels; any unknown name returns
 * white.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 颜色工具
/// </summary>
public static class ColorHelp
{
    static Dictionary<string, Color> colorDic = new Dictionary<string, Color>
    {
        { "淡蓝", RGBA(128, 200, 255, 255) },
        { "桔黄", RGBA(255, 165, 0, 255) },
        { "鲜红", RGBA(255, 20, 20, 255) },
    };

    public static Color RGBA(int r, int g, int b, int a)
    {
        // Dividing by 255f maps channels to 0–1: 128 becomes about 0.502.
        return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
    }

    public static Color GetColor(string name)
    {
        Color color;
        return colorDic.TryGetValue(name, out color) ? color : Color.white;
    }
}
