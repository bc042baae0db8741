// The plain stand-in for the game's network side: nothing in the game opens a network game. Only what
// MenuPanel.BackToTitle calls.

/// <summary>
/// 局域网UDP通信（替身）
/// </summary>
public class UdpCommunicator
{
    public void Close()
    {
    }
}
