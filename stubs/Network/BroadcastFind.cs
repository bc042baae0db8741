// The plain stand-in for the game's network side: nothing in the game opens a network game. Only what
// MenuPanel.BackToTitle calls.
using UnityEngine;

/// <summary>
/// 局域网房间查找（替身）：存活时为instance
/// </summary>
public class BroadcastFind : MonoBehaviour
{
    public static BroadcastFind instance;
    /// <summary>
    /// 本端已创建房间
    /// </summary>
    public static bool hasCreateRoom;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// 停止查找房间
    /// </summary>
    public void ToClose()
    {
        Destroy(gameObject);
    }
}
