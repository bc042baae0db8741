/// <summary>
/// 按键功能
/// </summary>
public enum KeyEnum
{
    Up,
    Down,
    Left,
    Right,
    Shield,
    Jump,
    AttackA,
    AttackB,
    AttackC,
    Use,
    Backpack,
    /// <summary>
    /// GameManager opens the battle menu when player 1 presses this key.
    /// </summary>
    Menu,
}
