/*
 * Drives one character's AI. Awake caches the CharaCtl on the same object. Each Update while that
 * character lives first refreshes the enemy and nearest teammate by a squared-distance search over
 * CharaCtl.charaList, then runs the OnUpdate hook. Combat and character code reach the protected
 * On* hooks only through the public Call* wrappers. Invoke runs a NetEventHandler locally, then by
 * reflection on the ai of every character in GameManager.instance.playerDic.
 */
using UnityEngine;

/// <summary>
/// AI基础：选择敌人与队友，提供AI事件钩子与网络事件调用
/// </summary>
public class AIBase : MonoBehaviour
{
    /// <summary>
    /// 网络事件方法（需标记[NetEvent]）
    /// </summary>
    public delegate void NetEventHandler(ArgsInfo info);

    /// <summary>
    /// 本AI驱动的角色
    /// </summary>
    public CharaCtl chara { get; private set; }
    /// <summary>
    /// 当前的敌人
    /// </summary>
    public CharaCtl enemy { get; set; }
    /// <summary>
    /// 最近的队友
    /// </summary>
    public CharaCtl recentTeammates { get; private set; }
    /// <summary>
    /// 由AI（而不是玩家）控制
    /// </summary>
    public bool aiControl { get; set; } = true;
    /// <summary>
    /// 难度等级
    /// </summary>
    public float aiLevel { get; set; } = 0;

    /// <summary>
    /// 本机是主机
    /// </summary>
    public bool isServer
    {
        // Reads the global GameManager.mode on every access, so it follows mode changes made after
        // this component starts.
        get { return GameManager.mode == GameManager.Mode.Server; }
    }

    /// <summary>
    /// 单机模式
    /// </summary>
    public bool isStandaloneMode
    {
        // Mode.None is treated as standalone as well as Mode.Standalone.
        get { return GameManager.mode == GameManager.Mode.None || GameManager.mode == GameManager.Mode.Standalone; }
    }

    private void Awake()
    {
        // Cached once; Update and FindRecent use chara without a null check, so the object needs a
        // CharaCtl component.
        chara = GetComponent<CharaCtl>();
    }

    private void Start()
    {
        OnStart();
    }

    private void Update()
    {
        // Dead characters skip both the target refresh and OnUpdate, so enemy and recentTeammates
        // keep their last values.
        if (!chara.isLiving)
        {
            return;
        }
        ChoseTargets();
        OnUpdate();
    }

    //敌人死亡或不在时选最近的敌人，队友总是最近的
    private void ChoseTargets()
    {
        // The current enemy is kept while it is alive and on another team; death, null or being on
        // our team now forces a new nearest search.
        if (enemy == null || !enemy.isLiving || enemy.info.team == chara.info.team)
        {
            enemy = FindRecent(false);
        }
        // The teammate is searched again every frame and becomes null when no touchable teammate
        // exists.
        recentTeammates = FindRecent(true);
    }

    private CharaCtl FindRecent(bool teammate)
    {
        CharaCtl recent = null;
        // Squared distances give the same order as real distances without a square root.
        float recentDistance = float.MaxValue;
        foreach (CharaCtl other in CharaCtl.charaList)
        {
            // Skips this character itself and any character that is not touchable.
            if (other == chara || !other.touchable)
            {
                continue;
            }
            // Keeps same-team characters when teammate is true and other-team ones when false;
            // e.g. teammate false, other on team 2, chara on team 1: (false) != false is false, so
            // it is kept.
            if ((other.info.team == chara.info.team) != teammate)
            {
                continue;
            }
            float distance = (other.transform.position - chara.transform.position).sqrMagnitude;
            // Strict less-than keeps the first of equally distant candidates in charaList order.
            if (distance < recentDistance)
            {
                recent = other;
                recentDistance = distance;
            }
        }
        // Null when no character passes the filters.
        return recent;
    }

    #region 钩子

    /// <summary>
    /// 开始时（第一帧）
    /// </summary>
    protected virtual void OnStart()
    {
    }

    /// <summary>
    /// 每帧
    /// </summary>
    protected virtual void OnUpdate()
    {
    }

    /// <summary>
    /// 受到攻击时（结算前）：参数 0 命中点，1 攻击者，2 伤害（SetParams(2, 0f)取消伤害）
    /// </summary>
    protected virtual void OnHitEvent(EventInfo eventInfo)
    {
    }

    /// <summary>
    /// 受到攻击结算后：参数 0 命中点，1 攻击者，2 伤害
    /// </summary>
    protected virtual void OnHitEndEvent(EventInfo eventInfo)
    {
    }

    /// <summary>
    /// 攻击命中时：参数 0 命中点，1 目标，2 伤害
    /// </summary>
    protected virtual void OnAtkEvent(EventInfo eventInfo)
    {
    }

    /// <summary>
    /// 攻击结算后：参数 0 命中点，1 目标，2 伤害
    /// </summary>
    protected virtual void OnAtkEndEvent(EventInfo eventInfo)
    {
    }

    /// <summary>
    /// 死亡时：参数 0 最后的攻击者
    /// </summary>
    protected virtual void OnDeathEvent(EventInfo eventInfo)
    {
    }

    /// <summary>
    /// 移除时
    /// </summary>
    protected virtual void OnEnd()
    {
    }

    #endregion

    #region 由战斗与角色调用

    public void CallHitEvent(EventInfo eventInfo)
    {
        OnHitEvent(eventInfo);
    }

    public void CallHitEndEvent(EventInfo eventInfo)
    {
        OnHitEndEvent(eventInfo);
    }

    public void CallAtkEvent(EventInfo eventInfo)
    {
        OnAtkEvent(eventInfo);
    }

    public void CallAtkEndEvent(EventInfo eventInfo)
    {
        OnAtkEndEvent(eventInfo);
    }

    public void CallDeathEvent(EventInfo eventInfo)
    {
        OnDeathEvent(eventInfo);
    }

    public void CallEnd()
    {
        OnEnd();
    }

    #endregion

    #region 网络事件

    /// <summary>
    /// 在本地执行网络事件方法，并发给其他玩家
    /// </summary>
    protected void Invoke(NetEventHandler method, params object[] args)
    {
        // The local call and each remote call get their own ArgsInfo, because ArgsInfo reads with
        // a cursor and one shared instance would be exhausted by its first reader.
        method(new ArgsInfo(args));
        ClientInvoke(method, args);
    }

    /// <summary>
    /// 在其他玩家的角色上执行网络事件方法（单机时没有其他玩家）
    /// </summary>
    protected void ClientInvoke(NetEventHandler method, params object[] args)
    {
        foreach (CharaCtl peer in GameManager.instance.playerDic.Values)
        {
            // Only method.Method is used and it is invoked on peer.ai, so the handler must be an
            // instance method callable on that object; the delegate's own target is ignored, and
            // an empty playerDic runs nothing.
            method.Method.Invoke(peer.ai, new object[] { new ArgsInfo(args) });
        }
    }

    #endregion
}
