/*
 * A box-shaped zone that lives five seconds of world time and, every quarter second, calls onTouch
 * for each touchable character whose shape bounds overlap its collider's bounds. Both timers run
 * on Game.WorldDeltaTime, so the zone neither expires nor ticks while the world is paused.
 */
using UnityEngine;

/// <summary>
/// 地面液体/气体触发区：存在期间每隔一段时间对范围内的角色触发onTouch（参数0 接触点，2 触发区，3 角色）
/// </summary>
public class FluidTriggerCtl : MonoBehaviour
{
    //寿命与触发间隔
    private const float lifeTime = 5f;
    private const float touchInterval = 0.25f;

    private BoxCollider box;
    private EventInfo onTouch;
    private float timer = 0f;
    private float touchTimer = 0f;

    /// <summary>
    /// 在pos处创建名为name、大小为size的触发区
    /// </summary>
    public static FluidTriggerCtl Create(string name, Vector3 pos, float size, EventInfo onTouch)
    {
        GameObject obj = new GameObject(name);
        GameManager.SetObjParent(obj.transform, false);
        obj.transform.position = pos;
        FluidTriggerCtl ctl = obj.AddComponent<FluidTriggerCtl>();
        ctl.box = obj.AddComponent<BoxCollider>();
        ctl.box.isTrigger = true;
        // The box is 1.5 wide, 0.5 tall and 1 deep per unit of size: size 2 gives 3 × 1 × 2.
        ctl.box.size = new Vector3(1.5f, 0.5f, 1f) * size;
        ctl.onTouch = onTouch;
        return ctl;
    }

    private void Update()
    {
        float dt = Game.WorldDeltaTime();
        timer += dt;
        if (timer >= lifeTime)
        {
            Destroy(gameObject);
            return;
        }
        touchTimer -= dt;
        if (touchTimer > 0f)
        {
            return;
        }
        // Adding instead of resetting keeps a steady cadence: touchTimer starts at 0, so the first
        // check runs on the first frame and then every 0.25 s.
        touchTimer += touchInterval;
        Bounds bounds = box.bounds;
        foreach (CharaCtl target in CharaCtl.charaList.ToArray())
        {
            if (!target.touchable)
            {
                continue;
            }
            Bounds targetBounds = target.GetShapeBounds();
            if (bounds.Intersects(targetBounds))
            {
                onTouch.Invoke(bounds.ClosestPoint(targetBounds.center), null, this, target);
            }
        }
    }
}
