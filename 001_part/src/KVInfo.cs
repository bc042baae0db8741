/// <summary>
/// 键值对：语言包里的一条
/// </summary>
public class KVInfo
{
    public string key;
    public string value;

    public KVInfo(string key, string value)
    {
        this.key = key;
        this.value = value;
    }
}
