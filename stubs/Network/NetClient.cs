// The plain stand-in for the game's network side: no job opens a network game. Only what
// MenuPanel.BackToTitle calls.

/// <summary>
/// 网络客户端（替身）：连接到主机的一端
/// </summary>
public class NetClient
{
    /// <summary>Invoked (param: this client) when the connection ends.</summary>
    public EventInfo disconnectedEvent;

    /// <summary>Ends the connection.</summary>
    public void Close()
    {
        if (disconnectedEvent != null)
        {
            disconnectedEvent.Invoke(this);
        }
    }
}
