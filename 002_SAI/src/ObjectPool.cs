using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// 对象池：按权重字段随机取出列表中的对象
/// </summary>
public class ObjectPool<T>
{
    private readonly List<T> list;
    private readonly FieldInfo weightField;
    private readonly PropertyInfo weightProperty;

    public ObjectPool(List<T> list, string weightField)
    {
        this.list = list;
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        this.weightField = typeof(T).GetField(weightField, flags);
        if (this.weightField == null)
        {
            weightProperty = typeof(T).GetProperty(weightField, flags);
            if (weightProperty == null)
            {
                throw new ArgumentException("ObjectPool: " + typeof(T).Name + " has no member " + weightField);
            }
        }
    }

    /// <summary>
    /// 按权重随机取出一个对象，列表为空或权重全为0时返回默认值
    /// </summary>
    public T Take()
    {
        float sum = 0;
        foreach (T item in list)
        {
            sum += Weight(item);
        }
        if (sum <= 0)
        {
            return default(T);
        }
        float ran = UnityEngine.Random.Range(0f, sum);
        foreach (T item in list)
        {
            float weight = Weight(item);
            if (weight > 0 && ran < weight)
            {
                return item;
            }
            ran -= weight;
        }
        return list[list.Count - 1];
    }

    private float Weight(T item)
    {
        object value = weightField != null ? weightField.GetValue(item) : weightProperty.GetValue(item);
        return Math.Max(0f, Convert.ToSingle(value));
    }
}
