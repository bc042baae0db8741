// The plain stand-in for the game's network side: nothing in the game opens a network game. Only what
// MenuPanel.BackToTitle calls.

/// <summary>
/// 网络客户端（替身）：连接到主机的一端
/// </summary>
public class NetClient
{
    /// <summary>
    /// 连接结束时调用（参数为本客户端）
    /// </summary>
    public EventInfo disconnectedEvent;

    public void Close()
    {
        if (disconnectedEvent != null)
        {
            disconnectedEvent.Invoke(this);
        }
    }
}
