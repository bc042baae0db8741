/*
 * Box hit areas are tested by hand against every character's shape bounds each frame, without
 * physics colliders. An attack box (pars set) settles hits through Hit, and a trigger box (pars
 * null) only calls exFunc on touchable characters. Each box counts lifeTime down in world time and
 * runs endFunc when destroyed. touchDic stops a character from being touched twice unless
 * timeReset frees it after sleepTime. Tag boxes wait, zero-sized, until Activate places them in
 * front of the owner.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 碰撞：攻击碰撞（命中其他队伍的角色）或触发碰撞（碰到角色时调用exFunc）
/// </summary>
public class ColliderCtl : MonoBehaviour
{
    /// <summary>
    /// 攻击者（攻击碰撞）
    /// </summary>
    public CharaCtl owner;
    /// <summary>
    /// 攻击参数，为null时是触发碰撞
    /// </summary>
    public CharaCtl.AtkBoxEventParamsInfo pars;
    /// <summary>
    /// 碰到角色时调用（参数 0 碰撞点，1 null，2 本碰撞，3 角色）
    /// </summary>
    public EventInfo exFunc;
    /// <summary>
    /// 碰撞结束时调用（参数0 位置）
    /// </summary>
    public EventInfo endFunc;
    /// <summary>
    /// 碰到场景（地面）时调用（参数0 碰撞点）；由箭矢触发
    /// </summary>
    public EventInfo onCollisionSceneObjEvent;
    /// <summary>
    /// 碰撞大小（中心为物体位置）
    /// </summary>
    public Vector3 size = Vector3.one;
    /// <summary>
    /// 每个角色每sleepTime秒可再次命中
    /// </summary>
    public bool timeReset = false;
    /// <summary>
    /// Read only when timeReset is true; without it a touched character stays in touchDic for the
    /// box's whole life. Attack boxes copy pars.sleepTime here.
    /// </summary>
    public float sleepTime = 0.1f;
    /// <summary>
    /// 剩余时间
    /// </summary>
    public float lifeTime;
    /// <summary>
    /// 不会碰到的角色
    /// </summary>
    public CharaCtl ignore;

    /// <summary>
    /// While true, Update neither counts lifeTime nor checks hits; it only watches the owner's
    /// animation play id against waitPlayId.
    /// </summary>
    private bool waiting = false;
    private int waitPlayId;
    /// <summary>
    /// Seconds left of a collision pause, during which lifeTime and touch timers stand still.
    /// </summary>
    private float pauseTimer = 0;
    /// <summary>
    /// Characters already touched, mapped to the seconds since the touch; Check skips any character
    /// listed here.
    /// </summary>
    private readonly Dictionary<CharaCtl, float> touchDic = new Dictionary<CharaCtl, float>();

    public Bounds bounds
    {
        get { return new Bounds(transform.position, size); }
    }

    /// <summary>
    /// 以position为中心、半径size的触发碰撞，存在delay秒，可跟随attachTransform
    /// </summary>
    public static ColliderCtl Create(Vector3 position, float size, EventInfo exFunc = null, EventInfo endFunc = null, float delay = 0.3f, Transform attachTransform = null)
    {
        // Converts a radius to full box size: radius 0.5 gives a 1x1x1 box.
        return Create(position, Vector3.one * size * 2f, exFunc, endFunc, delay, attachTransform);
    }

    /// <summary>
    /// 以center为中心、大小size的触发碰撞，存在delay秒，可跟随attachTransform
    /// </summary>
    public static ColliderCtl Create(Vector3 center, Vector3 size, EventInfo exFunc = null, EventInfo endFunc = null, float delay = 0.3f, Transform attachTransform = null)
    {
        ColliderCtl box = New("TriggerBox", center, size, attachTransform);
        box.exFunc = exFunc;
        box.endFunc = endFunc;
        box.lifeTime = delay;
        return box;
    }

    /// <summary>
    /// 立即生效的攻击碰撞，存在pars.boxTime秒，跟随attach
    /// </summary>
    public static ColliderCtl CreateAtkBox(CharaCtl owner, CharaCtl.AtkBoxEventParamsInfo pars, Vector3 center, Vector3 size, Transform attach)
    {
        ColliderCtl box = New("AtkBox", center, size, attach);
        box.owner = owner;
        box.pars = pars;
        box.sleepTime = pars.sleepTime;
        box.lifeTime = pars.boxTime;
        return box;
    }

    /// <summary>
    /// 等待动画标记的攻击碰撞：Activate时出现在攻击者身前，动画换播前未出现则销毁
    /// </summary>
    internal static ColliderCtl CreateTagBox(CharaCtl owner, CharaCtl.AtkBoxEventParamsInfo pars)
    {
        // Starts zero-sized with lifeTime 0; waiting keeps Update from destroying it until
        // Activate sets real bounds and lifeTime.
        ColliderCtl box = New("AtkBox", owner.transform.position, Vector3.zero, owner.transform);
        box.owner = owner;
        box.pars = pars;
        box.sleepTime = pars.sleepTime;
        box.waiting = true;
        box.waitPlayId = owner.aniPlayer.playId;
        return box;
    }

    private static ColliderCtl New(string name, Vector3 center, Vector3 size, Transform attach)
    {
        GameObject obj = new GameObject(name);
        obj.transform.position = center;
        // With worldPositionStays true the box keeps center as its world position while following
        // attach; without attach it goes under GameManager.objRoot.
        obj.transform.SetParent(attach != null ? attach : GameManager.objRoot, true);
        ColliderCtl box = obj.AddComponent<ColliderCtl>();
        box.size = size;
        return box;
    }

    /// <summary>
    /// 在攻击者身前出现
    /// </summary>
    internal void Activate()
    {
        waiting = false;
        // Position and size are read from the owner's front attack bounds at this moment. Because
        // the box is parented to the owner, it then moves with the owner, and lifeTime starts
        // counting from pars.boxTime only now.
        Bounds front = owner.GetFrontAtkBounds();
        transform.position = front.center;
        size = front.size;
        lifeTime = pars.boxTime;
    }

    /// <summary>
    /// 碰撞停顿time秒（期间不碰撞，时间不流逝）
    /// </summary>
    public void SetSleepTime(float time)
    {
        // Taking the maximum means a shorter request never cuts a running pause: 0.3 left and a
        // request of 0.1 keeps 0.3.
        pauseTimer = Mathf.Max(pauseTimer, time);
    }

    private void Update()
    {
        if (waiting)
        {
            //动画换播前未出现
            if (owner.aniPlayer.playId != waitPlayId)
            {
                Destroy(gameObject);
            }
            // A waiting box returns before its countdown, so it cannot expire before Activate.
            return;
        }
        float dt = Game.WorldDeltaTime();
        if (pauseTimer > 0)
        {
            // The pause consumes world time without reducing lifeTime, so a paused box lives
            // longer by the pause length.
            pauseTimer -= dt;
            return;
        }
        if (timeReset)
        {
            // Iterates over a copy of the keys because entries are changed and removed inside the
            // loop. With sleepTime 0.1, a character becomes hittable again after 0.1 s of unpaused
            // time, and can be hit again in the same frame's Check.
            foreach (CharaCtl chara in new List<CharaCtl>(touchDic.Keys))
            {
                touchDic[chara] += dt;
                if (touchDic[chara] >= sleepTime)
                {
                    touchDic.Remove(chara);
                }
            }
        }
        // Check runs before the countdown, so even a box whose lifeTime is already zero or below
        // checks once before it is destroyed.
        Check();
        lifeTime -= dt;
        if (lifeTime <= 0)
        {
            Destroy(gameObject);
        }
    }

    private void Check()
    {
        Bounds box = bounds;
        // Iterates over a snapshot so that callbacks run during the loop can change charaList
        // without breaking the enumeration.
        foreach (CharaCtl target in CharaCtl.charaList.ToArray())
        {
            if (target == ignore || touchDic.ContainsKey(target))
            {
                continue;
            }
            // Attack boxes filter with CanHit (team, invincibility, flying), while trigger boxes
            // require only that the target is touchable.
            if (pars != null ? !CanHit(owner, target, pars) : !target.touchable)
            {
                continue;
            }
            Bounds targetBounds = target.GetShapeBounds();
            if (!box.Intersects(targetBounds))
            {
                continue;
            }
            // The contact point is the centre of the overlap box: a box spanning x 0..2 against a
            // target spanning x 1..4 overlaps on 1..2, giving point.x 1.5.
            Vector3 low = box.min, high = box.max, targetLow = targetBounds.min, targetHigh = targetBounds.max;
            Vector3 point = new Vector3(
                (Mathf.Max(low.x, targetLow.x) + Mathf.Min(high.x, targetHigh.x)) * 0.5f,
                (Mathf.Max(low.y, targetLow.y) + Mathf.Min(high.y, targetHigh.y)) * 0.5f,
                (Mathf.Max(low.z, targetLow.z) + Mathf.Min(high.z, targetHigh.z)) * 0.5f);
            // Recorded before Hit and exFunc run, so one overlap yields at most one touch per
            // character until timeReset frees it.
            touchDic[target] = 0;
            if (pars != null)
            {
                Hit(owner, target, pars, point);
            }
            if (exFunc != null)
            {
                exFunc.Invoke(point, null, this, target);
            }
        }
    }

    private void OnDestroy()
    {
        if (endFunc != null)
        {
            // Also fires for waiting tag boxes destroyed because the owner's animation changed,
            // passing the box's last world position.
            endFunc.Invoke(transform.position);
        }
    }

    /// <summary>
    /// 能否攻击：目标活着、可见、未无敌，不同队（或可攻击队友），飞行单位需hitAir
    /// </summary>
    public static bool CanHit(CharaCtl owner, CharaCtl target, CharaCtl.AtkBoxEventParamsInfo pars)
    {
        // Rejects untouchable or invincible targets and the owner hitting itself, before the team
        // and flying checks.
        if (!target.touchable || target.specialStatus == CharaCtl.SpecialStatus.Invincible || owner == target)
        {
            return false;
        }
        if (owner.info.team == target.info.team && !pars.canAtkTeammate)
        {
            return false;
        }
        return !target.info.fly || pars.hitAir;
    }

    /// <summary>
    /// 结算一次命中：伤害、击退、硬直、停顿、特效与双方的AI事件；返回是否命中（未被格挡）
    /// </summary>
    public static bool Hit(CharaCtl owner, CharaCtl target, CharaCtl.AtkBoxEventParamsInfo pars, Vector3 point)
    {
        if (!CanHit(owner, target, pars))
        {
            return false;
        }
        //攻击者可能已死亡（如箭矢），仍按其属性结算
        bool ownerAlive = owner != null;
        // Defence reduces damage by def/(def+10): atk 10, atkRate 1.5 and target def 10 give
        // defRate 0.5 and damage 7.5.
        float damage = owner.info.atk * owner.info.atkRate * (1 - target.info.defRate);

        //受击者的AI可修改或取消伤害（SetParams(2, 0f)）
        object damageParam = damage;
        // Damage is boxed once into damageParam so a later reference check can tell whether the
        // target's AI replaced parameter 2.
        EventInfo hitEvent = new EventInfo(null, "", point, owner, damageParam);
        target.ai.CallHitEvent(hitEvent);
        float newDamage = hitEvent.GetParams<float>(2, true);
        // A hit counts as blocked only when the AI replaced the value and the new value is 0 or
        // less. An unreplaced damage of 0 still hits, and a replacement that is not numeric reads
        // as 0 through safe mode and blocks.
        bool blocked = !ReferenceEquals(hitEvent.param[2], damageParam) && newDamage <= 0;
        damage = newDamage;

        if (!blocked)
        {
            target.TakeDamage(owner, point, damage);
            CharaCtl.SpecialStatus status = target.specialStatus;
            // SuperArmor and GetAndLock still take damage but skip knockback and stun;
            // MaintainReactionForce skips only knockback.
            bool superArmor = status == CharaCtl.SpecialStatus.SuperArmor || status == CharaCtl.SpecialStatus.GetAndLock;
            Vector3 force = pars.force;
            if (!superArmor && status != CharaCtl.SpecialStatus.MaintainReactionForce)
            {
                // Knockback direction follows the owner's facing, or with forceFaceByEnemy points
                // away from the attacker (or the hit point): a target at x 5 and an attacker at x
                // 3 gives +1.
                float side = ownerAlive ? owner.faceRate : 1;
                if (pars.forceFaceByEnemy)
                {
                    float fromX = ownerAlive ? owner.transform.position.x : point.x;
                    side = target.transform.position.x >= fromX ? 1 : -1;
                }
                force.x *= side;
                bool reaction = status == CharaCtl.SpecialStatus.ReactionForce || status == CharaCtl.SpecialStatus.Dart ||
                    status == CharaCtl.SpecialStatus.ShieldBreak;
                // Scales by the target's fRate and halves for reaction states: fRate 0.8 in
                // ReactionForce gives 0.4 of pars.force.
                force *= target.info.fRate * (reaction ? 0.5f : 1f);
                // Existing forces are cleared before the new one, so knockback replaces rather
                // than stacks; a zero force still clears them.
                F.RemoveAllF(target.transform);
                if (force != Vector3.zero)
                {
                    target.CreateNewF(force, pars.forceRate);
                }
            }
            else
            {
                force = Vector3.zero;
            }
            if (!superArmor)
            {
                //硬直：攻击者的硬直时间乘以目标的受控制比例
                target.ToHitState(owner.info.converselyTime * target.info.ctlRate);
                // An airborne target, or an upward knockback, plays the air hit; otherwise the
                // ground hit.
                if (!target.ground || force.y > 0)
                {
                    target.PlayHitAir();
                }
                else
                {
                    target.PlayHit(true);
                }
            }
            // Both lock lengths come from pars.sleepTime; the owner's is scaled by
            // hitSleepRateSelf, so 0.1 with a rate of 0.5 gives 0.05.
            target.FLock(ownerAlive ? owner.aniPlayer : null, pars.sleepTime);
            if (ownerAlive && pars.hitSleepRateSelf > 0)
            {
                owner.FLock(null, pars.sleepTime * pars.hitSleepRateSelf);
            }
            if (!string.IsNullOrEmpty(pars.effect))
            {
                EffectCtl.Create(point, pars.effect).OrderBind(target.order);
            }
        }

        // The owner's attack events run even on a blocked hit and carry the final, possibly zero,
        // damage; onAtkEnd and actionCancel need an unblocked hit.
        EventInfo atkEvent = new EventInfo(null, "", point, target, damage);
        if (ownerAlive)
        {
            owner.ai.CallAtkEvent(atkEvent);
            owner.ai.CallAtkEndEvent(atkEvent);
        }
        if (!blocked)
        {
            if (pars.onAtkEnd != null)
            {
                pars.onAtkEnd.Invoke(point, target);
            }
            if (pars.actionControlUnLock && ownerAlive)
            {
                owner.actionCancel = true;
            }
        }
        // The target's hit-end event always runs, blocked or not.
        target.ai.CallHitEndEvent(new EventInfo(null, "", point, owner, damage));
        return !blocked;
    }
}
