/// <summary>
/// 键值对：语言包里的一条
/// </summary>
public class KVInfo
{
    /// <summary>
    /// Localized text for one entry; the owning dictionary holds its key.
    /// </summary>
    public string value;

    public KVInfo(string value)
    {
        this.value = value;
    }
}
