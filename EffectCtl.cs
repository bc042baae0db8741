/*
 * Creates a game object named after its path with a particle system that starts playing. It
 * destroys the object once a world-time timer reaches a lifetime chosen from that path.
 * BindAniSpeed scales the timer by an animation's speed for a set span, OrderBind sets the sorting
 * order of every child renderer, and AddAtkBoxEvent attaches an attack box that moves with the
 * effect.
 */
using UnityEngine;

/// <summary>
/// 特效：以资源路径命名的特效对象，有寿命；可绑定角色动画速度与排序，可携带攻击碰撞
/// </summary>
public class EffectCtl : MonoBehaviour
{
    /// <summary>
    /// 粒子系统
    /// </summary>
    public ParticleSystem parSys;

    //寿命，<=0 为直到被销毁
    private float lifeTime = 1f;
    /// <summary>
    /// Counts scaled time against lifeTime; a lifeTime of 0 or below never expires.
    /// </summary>
    private float timer = 0f;
    //绑定的动画与绑定时长
    private AniPlayer bindAni;
    private float bindTime = 0f;
    private float bindTimer = 0f;

    /// <summary>
    /// 在世界坐标处创建特效
    /// </summary>
    public static EffectCtl Create(Vector3 position, string path)
    {
        EffectCtl ctl = New(path);
        ctl.transform.position = position;
        return ctl;
    }

    /// <summary>
    /// 在世界坐标处创建特效，并设定排序
    /// </summary>
    public static EffectCtl Create(Vector3 position, string path, int order)
    {
        return Create(position, path).OrderBind(order);
    }

    /// <summary>
    /// 在父物体下的局部坐标处创建特效
    /// </summary>
    public static EffectCtl Create(Transform parent, Vector3 localPosition, string path)
    {
        EffectCtl ctl = New(path);
        // Passing false keeps local values, so the localPosition set next is relative to the
        // parent.
        ctl.transform.SetParent(parent, false);
        ctl.transform.localPosition = localPosition;
        return ctl;
    }

    /// <summary>
    /// 在父物体下的局部坐标处创建特效，并设定排序
    /// </summary>
    public static EffectCtl Create(Transform parent, Vector3 localPosition, string path, int order)
    {
        return Create(parent, localPosition, path).OrderBind(order);
    }

    private static EffectCtl New(string path)
    {
        GameObject obj = new GameObject(path);
        GameManager.SetObjParent(obj.transform, false);
        EffectCtl ctl = obj.AddComponent<EffectCtl>();
        ctl.parSys = obj.AddComponent<ParticleSystem>();
        ctl.parSys.Play();
        ctl.lifeTime = DefaultLifeTime(path);
        return ctl;
    }

    //液体类特效留得更久，蓄力光效一直存在直到调用者销毁
    private static float DefaultLifeTime(string path)
    {
        // Checked in order, so a path that ends in Liquid gets 5 s even if it also contains
        // PowerAggregate.
        if (path.EndsWith("Liquid"))
        {
            return 5f;
        }
        if (path.Contains("PowerAggregate"))
        {
            return 0f;
        }
        return 1f;
    }

    /// <summary>
    /// 特效的时钟在time秒内跟随动画的播放速度
    /// </summary>
    public void BindAniSpeed(AniPlayer aniPlayer, float time)
    {
        bindAni = aniPlayer;
        bindTime = time;
        bindTimer = 0f;
    }

    /// <summary>
    /// 设定排序（通常为角色的order）
    /// </summary>
    public EffectCtl OrderBind(int order)
    {
        foreach (Renderer render in GetComponentsInChildren<Renderer>())
        {
            render.sortingOrder = order;
        }
        return this;
    }

    /// <summary>
    /// 特效携带一个属于owner的攻击碰撞，大小取特效的缩放
    /// </summary>
    public ColliderCtl AddAtkBoxEvent(CharaCtl.AtkBoxEventParamsInfo pars, CharaCtl owner)
    {
        // Box size is the effect's world scale, so a scale of 2 gives a 2-unit box. Being parented
        // to the effect, the box moves with it and lasts pars.boxTime.
        return ColliderCtl.CreateAtkBox(owner, pars, transform.position, transform.lossyScale, attach: transform);
    }

    private void Update()
    {
        float dt = Game.WorldDeltaTime();
        // bindTimer counts unscaled world time, so the binding lasts bindTime seconds whatever the
        // speed. The absolute value lets reversed playback still advance the timer: speed 0.5 with
        // rate 1 halves the time counted.
        if (bindAni != null && bindTimer < bindTime)
        {
            bindTimer += dt;
            dt *= Mathf.Abs(bindAni.speed * bindAni.speedRate);
        }
        // Placed after the bind step so the binding still runs out for effects that never expire.
        if (lifeTime <= 0f)
        {
            return;
        }
        timer += dt;
        if (timer >= lifeTime)
        {
            Destroy(gameObject);
        }
    }
}
