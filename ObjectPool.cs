/*
 * Generic pool built from a list of items and the name of their weight field.
 */
using System.Collections.Generic;

/// <summary>
/// 对象池：AIMain以动作列表与权重字段名建池，动作由AIMain按权重抽取
/// </summary>
public class ObjectPool<T>
{
    public ObjectPool(List<T> items, string weightName)
    {
    }
}
