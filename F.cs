/*
 * Moves an object directly by a velocity vector each frame in world time, decaying it and removing
 * it once weak. A static dictionary keyed by game object lists the live forces for RemoveAllF and
 * GetFList. Remove and OnDestroy both unlist, so an entry goes away whether the force expires or
 * is destroyed. On a character, a force pauses while fLockState is set, ends when its bound
 * animation's play id changes, and can flip x when the character turns.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 力：每帧按速度推动物体，按damp（每1/60秒）衰减，足够小后移除
/// </summary>
public class F : MonoBehaviour
{
    /// <summary>
    /// 速度
    /// </summary>
    public Vector3 f;
    /// <summary>
    /// 每1/60秒的衰减比例
    /// </summary>
    public float damp = 0.9f;
    /// <summary>
    /// 绑定的动画，动画换播后此力移除；为null时不绑定
    /// </summary>
    public AniPlayer bind;
    /// <summary>
    /// 角色转向时x方向随之反转
    /// </summary>
    public bool converselyX = false;

    private const float minForce = 0.01f;
    private const float liftForce = 1f;
    private static readonly Dictionary<GameObject, List<F>> fDic = new Dictionary<GameObject, List<F>>();

    private CharaCtl chara;
    private Rigidbody rigidbody;
    private int bindPlayId;
    private int face = 1;
    private bool removed = false;

    /// <summary>
    /// 给物体新建一个力
    /// </summary>
    public static F CreateF(Transform transform, Vector3 f, float damp = 0.9f, bool bind = false)
    {
        F ctl = transform.gameObject.AddComponent<F>();
        ctl.f = f;
        ctl.damp = damp;
        ctl.chara = transform.GetComponent<CharaCtl>();
        ctl.rigidbody = transform.GetComponent<Rigidbody>();
        if (ctl.chara != null)
        {
            // Records the facing at creation; converselyX compares against it to detect a turn.
            ctl.face = ctl.chara.faceRate;
            if (bind)
            {
                ctl.bind = ctl.chara.aniPlayer;
                ctl.bindPlayId = ctl.bind.playId;
            }
        }
        List<F> list;
        if (!fDic.TryGetValue(transform.gameObject, out list))
        {
            list = new List<F>();
            fDic.Add(transform.gameObject, list);
        }
        list.Add(ctl);
        return ctl;
    }

    /// <summary>
    /// 移除物体上的全部力，stopVelocity时同时停止刚体速度
    /// </summary>
    public static void RemoveAllF(Transform transform, bool stopVelocity = false)
    {
        List<F> list;
        if (fDic.TryGetValue(transform.gameObject, out list))
        {
            // Iterates over a copy because Remove takes each force out of this same list.
            foreach (F item in list.ToArray())
            {
                item.Remove();
            }
        }
        if (stopVelocity)
        {
            transform.GetComponent<Rigidbody>().velocity = Vector3.zero;
        }
    }

    /// <summary>
    /// 物体上正在生效的力（没有时为空列表）
    /// </summary>
    public static List<F> GetFList(GameObject obj)
    {
        List<F> list;
        if (fDic.TryGetValue(obj, out list))
        {
            // Returns a copy, so callers cannot change the shared list.
            return new List<F>(list);
        }
        return new List<F>();
    }

    private void Update()
    {
        if (removed)
        {
            return;
        }
        if (bind != null && bind.playId != bindPlayId)
        {
            Remove();
            return;
        }
        if (chara != null)
        {
            if (chara.fLockState)
            {
                return;
            }
            if (converselyX && chara.faceRate != face)
            {
                f.x = -f.x;
                face = chara.faceRate;
            }
        }
        float dt = Game.WorldDeltaTime();
        //足够强的向上的力托住物体，抵消这一帧重力带来的下落速度（代码设定的下落速度不受影响）
        if (f.y > liftForce && rigidbody != null && rigidbody.velocity.y < 0)
        {
            Vector3 velocity = rigidbody.velocity;
            velocity.y = Mathf.Min(0, velocity.y - Physics.gravity.y * dt);
            rigidbody.velocity = velocity;
        }
        transform.position += f * dt;
        // Raising damp to dt×60 keeps decay frame-rate independent: damp 0.9 over a 1/30 s frame
        // gives 0.81.
        f *= Mathf.Pow(damp, dt * 60f);
        // Removal happens once the magnitude drops below 0.01.
        if (f.sqrMagnitude < minForce * minForce)
        {
            Remove();
        }
    }

    //立即离开力表；组件在帧末销毁
    private void Remove()
    {
        removed = true;
        Unlist();
        // Destroys only this component; removed stops Update from acting again before destruction
        // completes.
        Destroy(this);
    }

    private void Unlist()
    {
        List<F> list;
        if (fDic.TryGetValue(gameObject, out list))
        {
            list.Remove(this);
            if (list.Count == 0)
            {
                fDic.Remove(gameObject);
            }
        }
    }

    private void OnDestroy()
    {
        Unlist();
    }
}
