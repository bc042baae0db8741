/// <summary>
/// 网络事件的参数，按顺序读取
/// </summary>
public class ArgsInfo
{
    private readonly object[] args;
    private int index = 0;

    public ArgsInfo(params object[] args)
    {
        this.args = args;
    }

    /// <summary>
    /// 读取下一个参数
    /// </summary>
    public T Next<T>()
    {
        // Reads in stored order and advances the cursor; the cast must match the stored type, and
        // reading past the end throws.
        return (T)args[index++];
    }
}
