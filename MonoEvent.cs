/*
 * Runs EventInfo callbacks from Unity's Start, Update and OnDestroy on a component added to the
 * GameManager object, passing the component itself to each callback. Create invokes awakeEvent at
 * once, before the other events are assigned. Unity calls Start later, so startEvent is already in
 * place by then.
 */
using UnityEngine;

/// <summary>
/// 处理事件的Mono脚本
/// </summary>
public class MonoEvent : MonoBehaviour
{
    public EventInfo startEvent { get; set; }
    public EventInfo updateEvent { get; set; }
    public EventInfo onDestroyEvent { get; set; }

    void Start()
    {
        if (startEvent != null) startEvent.Invoke(this);
    }

    void Update()
    {
        if (updateEvent != null) updateEvent.Invoke(this);
    }

    void OnDestroy()
    {
        if (onDestroyEvent != null) onDestroyEvent.Invoke(this);
    }
    /// <summary>
    /// 传入EventInfo
    /// </summary>
    /// <param name="awakeEvent">开始调用的EventInfo</param>
    /// <param name="updateEvent">每帧调用的EventInfo</param>
    /// <param name="onDestroyEvent">销毁时调用的EventInfo</param>
    public static MonoEvent Create(EventInfo startEvent, EventInfo updateEvent = null, EventInfo onDestroyEvent = null, EventInfo awakeEvent = null)
    {
        MonoEvent monoEvent = GameManager.instance.gameObject.AddComponent<MonoEvent>();
        if (awakeEvent != null) awakeEvent.Invoke(monoEvent);
        monoEvent.startEvent = startEvent;
        monoEvent.updateEvent = updateEvent;
        monoEvent.onDestroyEvent = onDestroyEvent;
        return monoEvent;
    }
}
