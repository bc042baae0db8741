/*
 * Simulates a projectile without physics. Create builds the object and a disabled ColliderCtl.
 * Start turns any attached F forces into a starting velocity, or sets a straight flight when there
 * are none. Each Update moves the arrow, either steering toward an aim target or applying gravity.
 * It then tests its box against every character through ColliderCtl.CanHit and Hit, then ground at
 * y 0, then lifetime. The first that triggers calls End, which may invoke an event and destroys
 * the arrow.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 箭矢：带攻击参数的飞行物，命中第一个可攻击的角色或落地后结束
/// </summary>
public class ArrowCtl : MonoBehaviour
{
    /// <summary>
    /// 箭矢的碰撞，onCollisionSceneObjEvent 在落地时触发（参数0 落点）
    /// </summary>
    public ColliderCtl colliderCtl;
    /// <summary>
    /// 命中角色时触发（参数0 命中点，3 角色）
    /// </summary>
    public EventInfo onCollisionEvent;
    /// <summary>
    /// 箭矢自行结束时触发（参数0 位置）
    /// </summary>
    public EventInfo onEndEvent;

    //未受力也无重力的箭矢沿朝向直飞的速度
    private const float straightSpeed = 3f;
    private const float gravityValue = 15f;
    private static readonly Vector3 boxSize = new Vector3(0.4f, 0.2f, 0.4f);

    private CharaCtl owner;
    private CharaCtl.AtkBoxEventParamsInfo pars;
    private bool gravity;
    private float faceRate;
    private Vector3 velocity = Vector3.zero;
    private float lifeTime = 5f;
    //追踪目标
    private Collider aimTarget;
    private float aimSpeed;
    private float aimTurn;

    /// <summary>
    /// 创建箭矢。gravity 为真时受重力下落（抛射、种子），否则平飞
    /// </summary>
    public static ArrowCtl Create(CharaCtl owner, string arrowName, Vector3 pos, CharaCtl.AtkBoxEventParamsInfo pars, bool gravity)
    {
        GameObject obj = new GameObject(arrowName);
        GameManager.SetObjParent(obj.transform, false);
        obj.transform.position = pos;
        ArrowCtl ctl = obj.AddComponent<ArrowCtl>();
        ctl.owner = owner;
        ctl.pars = pars;
        ctl.gravity = gravity;
        // Facing is captured at creation; the owner turning later does not change the arrow.
        ctl.faceRate = owner.faceRate;
        ctl.colliderCtl = obj.AddComponent<ColliderCtl>();
        //箭矢自己检测命中与落地
        ctl.colliderCtl.enabled = false;
        return ctl;
    }

    /// <summary>
    /// 设定剩余寿命
    /// </summary>
    public void SetLifeTime(float time)
    {
        lifeTime = time;
    }

    /// <summary>
    /// 以speed追踪目标碰撞的中心，turn为每1/60秒转向目标的比例
    /// </summary>
    public void NewAim(Collider target, float speed, float turn)
    {
        aimTarget = target;
        aimSpeed = speed;
        aimTurn = turn;
    }

    private void Start()
    {
        List<F> fList = F.GetFList(gameObject);
        //抛射物以受到的力为初速度，飞行中只受重力
        if (gravity)
        {
            foreach (F item in fList)
            {
                velocity += item.f;
            }
            // Forces are summed once into velocity and then removed; after this only velocity and
            // gravity move the arrow.
            F.RemoveAllF(transform);
        }
        //没有外力推动也不下落的箭矢沿朝向平飞
        else if (fList.Count == 0)
        {
            // Moves 3 units per second along x, signed by facing; an arrow pushed by forces keeps
            // zero velocity here.
            velocity = Vector3.right * faceRate * straightSpeed;
        }
    }

    private void Update()
    {
        float dt = Game.WorldDeltaTime();
        if (aimTarget != null)
        {
            Vector3 desired = (aimTarget.bounds.center - transform.position).normalized;
            // Frame-rate independent turning: aimTurn 0.2 at dt 1/60 moves the direction 20%
            // toward the target; at dt 1/30 it moves 1 − 0.8² = 36%.
            Vector3 dir = Vector3.Lerp(velocity.normalized, desired, 1f - Mathf.Pow(1f - aimTurn, dt * 60f)).normalized;
            // Speed is reset to aimSpeed every frame, and a homing arrow gets no gravity.
            velocity = dir * aimSpeed;
        }
        else if (gravity)
        {
            // Pulls 15 units/s² downward, applied only to non-homing gravity arrows.
            velocity.y -= gravityValue * dt;
        }
        transform.position += velocity * dt;

        // A hit in the same frame as reaching the ground takes precedence over landing.
        if (CheckHit())
        {
            return;
        }
        // Ground is the plane y = 0.
        if (transform.position.y <= 0f)
        {
            Land();
            return;
        }
        lifeTime -= dt;
        if (lifeTime <= 0f)
        {
            End(transform.position, onEndEvent);
        }
    }

    //命中第一个可攻击的角色
    private bool CheckHit()
    {
        // The box grows with the arrow's world scale.
        Bounds box = new Bounds(transform.position, Vector3.Scale(boxSize, transform.lossyScale));
        // Iterates a copy, so changes to charaList made during Hit do not disturb the loop.
        foreach (CharaCtl target in CharaCtl.charaList.ToArray())
        {
            if (!ColliderCtl.CanHit(owner, target, pars))
            {
                continue;
            }
            Bounds targetBounds = target.GetShapeBounds();
            if (!box.Intersects(targetBounds))
            {
                continue;
            }
            Vector3 point = targetBounds.ClosestPoint(transform.position);
            //命中结算（伤害、击退，以及此时的 pars.onAtkEnd）
            bool landed = ColliderCtl.Hit(owner, target, pars, point);
            if (onCollisionEvent != null)
            {
                onCollisionEvent.Invoke(point, null, colliderCtl, target);
            }
            //命中事件无人接手时，由箭矢自己结束
            bool handled = onCollisionEvent != null || (landed && pars.onAtkEnd != null);
            // Example: with no onCollisionEvent, a landed hit with pars.onAtkEnd set skips
            // onEndEvent, while a hit that did not land fires it.
            End(point, handled ? null : onEndEvent);
            return true;
        }
        return false;
    }

    //落地：有场景碰撞事件时交给它，否则自行结束
    private void Land()
    {
        Vector3 point = transform.position;
        // Snaps to y 0 so the reported point lies exactly on the ground.
        point.y = 0f;
        transform.position = point;
        EventInfo sceneEvent = colliderCtl.onCollisionSceneObjEvent;
        if (sceneEvent != null)
        {
            sceneEvent.Invoke(point);
            // When a scene event exists it replaces onEndEvent, so one landing fires only one of
            // the two.
            End(point, null);
        }
        else
        {
            End(point, onEndEvent);
        }
    }

    private void End(Vector3 point, EventInfo endEvent)
    {
        if (endEvent != null)
        {
            endEvent.Invoke(point);
        }
        Destroy(gameObject);
    }
}
