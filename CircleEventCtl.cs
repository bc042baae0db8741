/*
 * Runs a repeating callback on its own game object by accumulating world time and firing tick once
 * per elapsed interval, passing itself so the callback can call ToDestroy. Destroying only the
 * component also removes its object.
 */
using UnityEngine;

/// <summary>
/// 循环事件：每隔interval触发一次tick（参数0 本循环事件），直到ToDestroy或被销毁
/// </summary>
public class CircleEventCtl : MonoBehaviour
{
    private float interval;
    private EventInfo tick;
    private float timer = 0f;
    private bool stopped = false;

    /// <summary>
    /// 创建循环事件
    /// </summary>
    public static CircleEventCtl Create(float interval, EventInfo tick)
    {
        GameObject obj = new GameObject("CircleEvent");
        GameManager.SetObjParent(obj.transform, false);
        CircleEventCtl ctl = obj.AddComponent<CircleEventCtl>();
        ctl.interval = interval;
        ctl.tick = tick;
        return ctl;
    }

    /// <summary>
    /// 结束循环并销毁
    /// </summary>
    public void ToDestroy()
    {
        stopped = true;
        Destroy(gameObject);
    }

    private void Update()
    {
        timer += Game.WorldDeltaTime();
        // The loop catches up when one frame spans several intervals: interval 0.1 and a 0.25
        // frame fire two ticks and keep 0.05. The stopped check ends the loop at once if a tick
        // calls ToDestroy.
        while (!stopped && timer >= interval)
        {
            timer -= interval;
            tick.Invoke(this);
        }
    }

    private void OnDestroy()
    {
        //只销毁了组件时（如 Destroy(circleEventCtl)），连同其物体一起销毁
        if (!stopped)
        {
            stopped = true;
            Destroy(gameObject);
        }
    }
}
