using System.Collections.Generic;

/// <summary>
/// 对象池：列表中的对象与其权重字段名
/// </summary>
public class ObjectPool<T>
{
    public List<T> list;
    public string weightField;

    public ObjectPool(List<T> list, string weightField)
    {
        this.list = list;
        this.weightField = weightField;
    }
}
