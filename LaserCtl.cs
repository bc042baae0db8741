/*
 * Keeps a beam from a fixed start to a movable aim point. Every 0.2 s of world time it tests the
 * beam against each touchable character's shape bounds, widened by the beam width, and calls onHit
 * at the entry point. A child particle system marks the aim point, and SetAim moves it together
 * with aimPosition. The segment test clips the parameter t, from 0 to 1, against each axis slab in
 * turn.
 */
using UnityEngine;

/// <summary>
/// 激光：从起点射向瞄准点的光束，每跳对光束触及的角色触发onHit（参数0 命中点，2 激光，3 角色）
/// </summary>
public class LaserCtl : MonoBehaviour
{
    /// <summary>
    /// 光束当前的终点
    /// </summary>
    public Vector3 aimPosition { get; private set; }

    //每跳间隔、光束粗细、每次缓动的比例
    private const float hitInterval = 0.2f;
    private const float width = 0.2f;
    private const float lerpRate = 0.5f;

    private Vector3 from;
    private EventInfo onHit;
    private Transform particle;
    private float hitTimer = 0f;

    /// <summary>
    /// 创建激光：laser 为光束对象名，particle 为终点粒子名
    /// </summary>
    public static LaserCtl Create(string laser, string particle, Vector3 from, Vector3 to, EventInfo onHit)
    {
        GameObject obj = new GameObject(laser);
        GameManager.SetObjParent(obj.transform, false);
        obj.transform.position = from;
        LaserCtl ctl = obj.AddComponent<LaserCtl>();
        GameObject par = new GameObject(particle);
        par.transform.SetParent(obj.transform, false);
        par.AddComponent<ParticleSystem>().Play();
        ctl.particle = par.transform;
        ctl.from = from;
        ctl.onHit = onHit;
        ctl.SetAim(to);
        return ctl;
    }

    /// <summary>
    /// 光束终点向position缓动一步
    /// </summary>
    public void AimPositionLerp(Vector3 position)
    {
        // Each call covers half the remaining distance: moving from 0 towards 4 on x, the aim goes
        // to 2, then 3, then 3.5.
        SetAim(Vector3.Lerp(aimPosition, position, lerpRate));
    }

    private void SetAim(Vector3 position)
    {
        aimPosition = position;
        particle.position = position;
    }

    private void Update()
    {
        hitTimer -= Game.WorldDeltaTime();
        if (hitTimer > 0f)
        {
            return;
        }
        hitTimer += hitInterval;
        foreach (CharaCtl target in CharaCtl.charaList.ToArray())
        {
            if (!target.touchable)
            {
                continue;
            }
            Bounds bounds = target.GetShapeBounds();
            // Expand grows the total size, so each face moves out by half the width.
            bounds.Expand(width);
            Vector3 point;
            if (SegmentHit(from, aimPosition, bounds, out point))
            {
                onHit.Invoke(point, null, this, target);
            }
        }
    }

    //线段与盒子相交，point 为进入点
    private static bool SegmentHit(Vector3 a, Vector3 b, Bounds box, out Vector3 point)
    {
        Vector3 d = b - a;
        float tMin = 0f;
        float tMax = 1f;
        point = a;
        if (!Slab(a.x, d.x, box.min.x, box.max.x, ref tMin, ref tMax)
            || !Slab(a.y, d.y, box.min.y, box.max.y, ref tMin, ref tMax)
            || !Slab(a.z, d.z, box.min.z, box.max.z, ref tMin, ref tMax))
        {
            return false;
        }
        // tMin is where the segment enters the box; when the start is already inside, it stays 0.
        point = a + d * tMin;
        return true;
    }

    private static bool Slab(float start, float delta, float min, float max, ref float tMin, ref float tMax)
    {
        // The segment is parallel to this axis, so a hit is possible only if the start lies
        // between the two planes.
        if (Mathf.Abs(delta) < Mathf.Epsilon)
        {
            return start >= min && start <= max;
        }
        float t1 = (min - start) / delta;
        float t2 = (max - start) / delta;
        // Example: start x 0, delta 10 and box 2..4 give t 0.2..0.4. An empty range means no hit.
        tMin = Mathf.Max(tMin, Mathf.Min(t1, t2));
        tMax = Mathf.Min(tMax, Mathf.Max(t1, t2));
        return tMin <= tMax;
    }
}
