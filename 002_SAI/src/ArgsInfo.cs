using System;

/// <summary>
/// 网络事件的参数，按顺序读取
/// </summary>
public class ArgsInfo
{
    private readonly object[] args;
    private int index = 0;

    public ArgsInfo(params object[] args)
    {
        this.args = args ?? new object[0];
    }

    /// <summary>
    /// 参数个数
    /// </summary>
    public int count
    {
        get { return args.Length; }
    }

    /// <summary>
    /// 读取下一个参数
    /// </summary>
    public T Next<T>()
    {
        if (index >= args.Length)
        {
            throw new InvalidOperationException("ArgsInfo: no argument left for " + typeof(T).Name);
        }
        object value = args[index++];
        if (value == null)
        {
            return default(T);
        }
        if (value is T)
        {
            return (T)value;
        }
        Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
        if (type.IsEnum)
        {
            return (T)Enum.ToObject(type, value);
        }
        return (T)Convert.ChangeType(value, type);
    }
}
