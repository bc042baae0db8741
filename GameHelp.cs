/*
 * Stateless random, vector, colour and curve helpers, several of them extension methods. The axis
 * strings "X" and "Z" select those planes, and any other value, including the default "Y", uses
 * the horizontal X–Z plane.
 */
using UnityEngine;

/// <summary>
/// 通用工具
/// </summary>
public static class GameHelp
{
    public static float Random(float min, float max)
    {
        return UnityEngine.Random.Range(min, max);
    }

    /// <summary>
    /// 整数随机，包含max
    /// </summary>
    public static int Random(int min, int max)
    {
        // Unity's int Range excludes its upper bound, so adding 1 makes max reachable: Random(1,
        // 3) yields 1, 2 or 3.
        return UnityEngine.Random.Range(min, max + 1);
    }

    public static bool RanRate(float rate)
    {
        return UnityEngine.Random.value < rate;
    }

    /// <summary>
    /// 随机单位方向
    /// </summary>
    public static Vector3 GetFullAngleNormalizedV3()
    {
        Vector3 v = Vector3.zero;
        // Only points inside the unit sphere are kept, so directions are uniform rather than
        // biased towards cube corners; near-zero vectors are rejected so that normalizing stays
        // stable.
        while (v.sqrMagnitude < 0.0001f || v.sqrMagnitude > 1)
        {
            v = new Vector3(Random(-1f, 1f), Random(-1f, 1f), Random(-1f, 1f));
        }
        return v.normalized;
    }

    public static Vector3 Multiply(Vector3 a, Vector3 b)
    {
        return Vector3.Scale(a, b);
    }

    /// <summary>
    /// 以center为圆心、绕axis轴angle度、距离distance的点
    /// </summary>
    public static Vector3 CenteringOnPositionRayToPoint(this Vector3 center, float angle, float distance, string axis = "Y")
    {
        float rad = angle * Mathf.Deg2Rad;
        float a = Mathf.Cos(rad) * distance;
        float b = Mathf.Sin(rad) * distance;
        switch (axis)
        {
            case "X": return center + new Vector3(0, a, b);
            case "Z": return center + new Vector3(a, b, 0);
            // The angle is measured from +X towards +Z: angle 90 with distance 2 gives center +
            // (0, 0, 2).
            default: return center + new Vector3(a, 0, b);
        }
    }

    /// <summary>
    /// from相对to绕axis轴的角度（0为前方，90为右方）；line为真时按连线计，折算到90~180
    /// </summary>
    public static float GetWolrdAngle(Vector3 from, Vector3 to, string axis, bool line)
    {
        Vector3 d = from - to;
        float angle;
        switch (axis)
        {
            case "X": angle = Mathf.Atan2(d.y, d.z); break;
            case "Z": angle = Mathf.Atan2(d.x, d.y); break;
            default: angle = Mathf.Atan2(d.x, d.z); break;
        }
        angle *= Mathf.Rad2Deg;
        if (line)
        {
            angle = Mathf.Abs(angle);
            // The sign is dropped and small angles are mirrored: −30 becomes 30 and then 150,
            // while 120 stays as it is, so the result lies in 90..180.
            if (angle < 90) angle = 180 - angle;
        }
        return angle;
    }

    public static Vector3 SetY(this Vector3 v, float y)
    {
        v.y = y;
        return v;
    }

    /// <summary>
    /// 设置父物体，保持本地坐标与缩放
    /// </summary>
    public static void SetAbsParent(this Transform child, Transform parent)
    {
        child.SetParent(parent, false);
    }

    public static Color SetAlpha(this Color color, float alpha)
    {
        color.a = alpha;
        return color;
    }

    /// <summary>
    /// 有上限的增长：value越大越接近max
    /// </summary>
    public static float ValueLimitFurmula(this float value, float half, float max, float rate)
    {
        float v = Mathf.Max(0, value * rate);
        // The result reaches max/2 where v equals half and approaches max as v grows: value 10,
        // rate 1, half 10 and max 100 give 50. A negative product clamps to 0.
        return max * v / (v + half);
    }

    /// <summary>
    /// 移除全部力
    /// </summary>
    public static void RemoveAllF(this Transform transform, bool stopVelocity)
    {
        F.RemoveAllF(transform, stopVelocity);
    }
}
