// The plain stand-in for the game's network side: nothing in the game opens a network game. Only what
// MenuPanel.BackToTitle calls.

/// <summary>
/// 网络主机（替身）：接受客户端的一端
/// </summary>
public class NetServer
{
    /// <summary>
    /// 主机停止时调用（参数为本主机）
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
