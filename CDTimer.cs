/// <summary>
/// 冷却计时器：timer累计到cdTime后可用
/// </summary>
public class CDTimer
{
    public float cdTime;
    public float timer;
    public bool realTime;
    EventInfo readyEvent;

    public CDTimer(float cdTime, EventInfo readyEvent = null, bool realTime = false)
    {
        this.cdTime = cdTime;
        this.readyEvent = readyEvent;
        this.realTime = realTime;
    }

    public bool canUse { get { return timer >= cdTime; } }

    /// <summary>
    /// Call once per frame. It adds real or world delta time until the timer is ready, and fires
    /// readyEvent only on the frame the timer first reaches cdTime. A new timer with a positive
    /// cdTime starts unready.
    /// </summary>
    public void Renew()
    {
        if (timer >= cdTime) return;
        timer += realTime ? Game.RealDeltaTime() : Game.WorldDeltaTime();
        if (timer >= cdTime && readyEvent != null)
        {
            readyEvent.Invoke(this);
        }
    }

    public void Use()
    {
        timer = 0;
    }
}
