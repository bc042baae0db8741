/*
 * Leaves fading copies of a target's visible sprites. CreateCircleEffect registers a repeating
 * CircleEventCtl callback that calls Create every interval. Create builds a snapshot object with
 * copied SpriteRenderers. Each snapshot's Update lerps their color from c1 to c2 over fade seconds
 * of world time and then destroys itself.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 残影：复制目标当下的精灵，颜色在fade秒内由c1变为c2后消失
/// </summary>
public class AfterImageCtl : MonoBehaviour
{
    //不限时长的标记
    private const float endlessDuration = 100f;

    private List<SpriteRenderer> renders = new List<SpriteRenderer>();
    private Color fromColor;
    private Color toColor;
    private float fade;
    private float timer = 0f;

    /// <summary>
    /// 在duration秒内（100为直到被销毁）每隔interval在target处留下残影；返回的循环事件由调用者销毁
    /// </summary>
    public static CircleEventCtl CreateCircleEffect(Transform target, Color c1, Color c2, float duration, float interval, float fade = 0.25f)
    {
        // Captured by the callback closure so the count persists across ticks; it advances by
        // interval per tick, not by measured time.
        float elapsed = 0f;
        return CircleEventCtl.Create(interval, new EventInfo(e =>
        {
            CircleEventCtl circle = e.GetInvokeParams<CircleEventCtl>(0);
            // Ends the loop once the target object is gone, since Unity's null comparison is true
            // for destroyed objects.
            if (target == null)
            {
                circle.ToDestroy();
                return;
            }
            Create(target, c1, c2, fade);
            elapsed += interval;
            // With duration 1 and interval 0.25 the fourth tick brings elapsed to 1 and stops the
            // loop after four images; a duration of 100 or more never ends by time.
            if (duration < endlessDuration && elapsed >= duration)
            {
                circle.ToDestroy();
            }
        }, "AfterImage"));
    }

    //在target处留下一个残影
    private static AfterImageCtl Create(Transform target, Color c1, Color c2, float fade)
    {
        GameObject obj = new GameObject("AfterImage");
        GameManager.SetObjParent(obj.transform, false);
        obj.transform.position = target.position;
        AfterImageCtl ctl = obj.AddComponent<AfterImageCtl>();
        ctl.fromColor = c1;
        ctl.toColor = c2;
        ctl.fade = fade;
        foreach (SpriteRenderer render in target.GetComponentsInChildren<SpriteRenderer>())
        {
            if (!render.enabled || !render.gameObject.activeInHierarchy)
            {
                continue;
            }
            GameObject part = new GameObject(render.name);
            part.transform.SetParent(obj.transform, false);
            part.transform.position = render.transform.position;
            part.transform.localScale = render.transform.lossyScale;
            part.transform.localEulerAngles = render.transform.eulerAngles;
            SpriteRenderer copy = part.AddComponent<SpriteRenderer>();
            copy.sprite = render.sprite;
            copy.flipX = render.flipX;
            // One below the source order, so the copy draws behind the original when both share a
            // sorting layer.
            copy.sortingOrder = render.sortingOrder - 1;
            copy.color = c1;
            ctl.renders.Add(copy);
        }
        return ctl;
    }

    private void Update()
    {
        timer += Game.WorldDeltaTime();
        // Progress is capped at 1; e.g. fade 0.25 after 0.1 s of world time gives t = 0.4.
        float t = Mathf.Clamp01(timer / fade);
        Color color = Color.Lerp(fromColor, toColor, t);
        foreach (SpriteRenderer render in renders)
        {
            render.color = color;
        }
        // Destroyed on the frame progress reaches 1, after the final c2 color has been applied.
        if (t >= 1f)
        {
            Destroy(gameObject);
        }
    }
}
