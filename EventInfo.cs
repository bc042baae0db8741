/*
 * Bundles a callback with creation-time params, per-call invokeParams and lazily created locals,
 * so one instance carries state across calls. Invoke stores its arguments and passes the instance
 * itself to the callback, which reads them through typed getters. These getters convert numbers
 * and enums and return default for missing indexes or null.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 事件信息：回调、创建时参数、调用时参数与局部变量
/// </summary>
public class EventInfo
{
    public delegate object ReturnObj();

    public string name;
    public object[] param;
    public object[] invokeParams = new object[0];
    public EventInfo parent;

    GeneralEvent callback;
    Dictionary<string, object> localDic;

    public EventInfo(GeneralEvent callback, string name = "", params object[] param)
    {
        this.callback = callback;
        this.name = name ?? "";
        this.param = param ?? new object[0];
    }

    public EventInfo(GeneralEvent callback, EventInfo parent) : this(callback)
    {
        this.parent = parent;
    }

    /// <summary>
    /// Each call replaces invokeParams; with no callback the arguments are only stored.
    /// </summary>
    public void Invoke(params object[] args)
    {
        invokeParams = args ?? new object[0];
        if (callback != null) callback(this);
    }

    public T GetParams<T>(int index = 0, bool safe = false)
    {
        return Cast<T>(index < param.Length ? param[index] : null, safe);
    }

    public T GetInvokeParams<T>(int index = 0, bool safe = false)
    {
        return Cast<T>(GetInvokeParams(index), safe);
    }

    public object GetInvokeParams(int index)
    {
        return index < invokeParams.Length ? invokeParams[index] : null;
    }

    public void SetParams(int index, object value)
    {
        if (index >= param.Length)
        {
            // Grows the array with nulls to fit: a param of length 1 and SetParams(3, x) gives
            // length 4.
            Array.Resize(ref param, index + 1);
        }
        param[index] = value;
    }

    /// <summary>
    /// 仅在局部变量不存在时设置，ReturnObj只执行一次
    /// </summary>
    public void SetDefaultLocal(string key, object value)
    {
        if (localDic == null) localDic = new Dictionary<string, object>();
        if (!localDic.ContainsKey(key))
        {
            ReturnObj returnObj = value as ReturnObj;
            // A ReturnObj value is called and its result stored, and only on the first set of the
            // key, so the factory runs at most once.
            localDic[key] = returnObj != null ? returnObj() : value;
        }
    }

    public T GetLocal<T>(string key)
    {
        object value;
        if (localDic != null && localDic.TryGetValue(key, out value))
        {
            return Cast<T>(value, false);
        }
        return default(T);
    }

    public void SetLocal(string key, object value)
    {
        if (localDic == null) localDic = new Dictionary<string, object>();
        localDic[key] = value;
    }

    static T Cast<T>(object value, bool safe)
    {
        if (value == null) return default(T);
        if (value is T) return (T)value;
        Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
        // Numbers and enums are converted rather than cast: a stored int 3 read as float gives 3f,
        // and an int read as an enum goes through Enum.ToObject.
        if (value is IConvertible && (type.IsPrimitive || type.IsEnum))
        {
            return (T)(type.IsEnum ? Enum.ToObject(type, value) : Convert.ChangeType(value, type));
        }
        // Safe reads return default on a failed conversion; GetLocal passes false, so a wrong type
        // there throws.
        if (safe) return default(T);
        throw new InvalidCastException("EventInfo: " + value.GetType().Name + " is not " + typeof(T).Name);
    }
}
