/// <summary>
/// 通用事件回调
/// </summary>
public delegate void GeneralEvent(EventInfo e);
