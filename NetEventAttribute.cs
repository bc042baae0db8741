using System;

/// <summary>
/// 标记可由AIBase.Invoke/ClientInvoke在本地与联机端调用的方法
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public class NetEventAttribute : Attribute
{
}
