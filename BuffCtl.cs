/*
 * Applies a named status effect to a CharaCtl for a limited time, as a component on a child object
 * of that character. Create either refreshes a same-named entry already in target.buffList or
 * builds a new child object, runs Begin to apply one-off changes (speed halving, animation freeze,
 * control flag) and registers it in the list. Each frame Update deals damage over time or keeps
 * the freeze in place, then counts down time. When time runs out, End reverses the one-off changes
 * and removes the entry before the object is destroyed. OnDestroy runs End if the buff is removed
 * some other way, so the reversal happens once either way.
 */
using UnityEngine;

/// <summary>
/// 增益/减益：挂在目标角色下的子物体，按名字作用于目标直到时间结束
/// Slow 减速，Bleedy 流血，Poisoning 中毒，Bound 束缚，Dizzy 眩晕，Frozen 冰冻
/// </summary>
public class BuffCtl : MonoBehaviour
{
    /// <summary>
    /// 名字
    /// </summary>
    public string buffName;
    /// <summary>
    /// 剩余时间
    /// </summary>
    public float time;
    /// <summary>
    /// 控制状态：角色不能移动和行动
    /// </summary>
    public bool control = false;

    //减速比例，流血与中毒每秒损失的最大生命比例
    private const float slowRate = 0.5f;
    /// <summary>
    /// Fraction of maxHp lost per second per level: level 2 bleeding costs 0.015 × 2 = 3% of maxHp
    /// each second.
    /// </summary>
    private const float bleedyRate = 0.015f;
    private const float poisoningRate = 0.02f;

    private CharaCtl target;
    private int level;
    //冰冻前的动画速度比例
    private float frozenSpeedRate = 1f;
    /// <summary>
    /// Set by End so that OnDestroy, which also fires after the normal timeout, does not undo the
    /// effects a second time.
    /// </summary>
    private bool ended = false;

    /// <summary>
    /// 给目标加上buff；同名buff已在时只刷新时间（不叠加）
    /// </summary>
    public static BuffCtl Create(CharaCtl target, string buffName, int level, float time)
    {
        foreach (BuffCtl buff in target.buffList)
        {
            if (buff.buffName == buffName)
            {
                // A refresh keeps the longer remaining time and the higher level; Begin is not run
                // again, so a repeated Slow does not halve speed twice.
                buff.time = Mathf.Max(buff.time, time);
                buff.level = Mathf.Max(buff.level, level);
                return buff;
            }
        }
        GameObject obj = new GameObject(buffName);
        obj.transform.SetParent(target.transform, false);
        BuffCtl ctl = obj.AddComponent<BuffCtl>();
        ctl.target = target;
        ctl.buffName = buffName;
        ctl.level = level;
        ctl.time = time;
        ctl.Begin();
        target.buffList.Add(ctl);
        return ctl;
    }

    private void Begin()
    {
        switch (buffName)
        {
            case "Slow":
                target.info.movSpeedRate *= slowRate;
                break;
            case "Frozen":
                control = true;
                frozenSpeedRate = target.aniPlayer.speedRate;
                target.aniPlayer.speedRate = 0f;
                break;
            case "Bound":
            case "Dizzy":
                control = true;
                break;
        }
    }

    private void Update()
    {
        float dt = Game.WorldDeltaTime();
        switch (buffName)
        {
            case "Bleedy":
                Damage(bleedyRate * level * dt);
                break;
            case "Poisoning":
                Damage(poisoningRate * level * dt);
                break;
            case "Frozen":
                //冰冻期间别处改动的速度比例，留到解冻时恢复
                if (target.aniPlayer.speedRate != 0f)
                {
                    frozenSpeedRate = target.aniPlayer.speedRate;
                    target.aniPlayer.speedRate = 0f;
                }
                break;
        }
        time -= dt;
        if (time <= 0f)
        {
            End();
            Destroy(gameObject);
        }
    }

    //按最大生命的比例扣血
    private void Damage(float rate)
    {
        target.info.hp = Mathf.Max(0f, target.info.hp - target.info.maxHp * rate);
    }

    //撤销作用并离开目标的buff表
    private void End()
    {
        ended = true;
        switch (buffName)
        {
            case "Slow":
                target.info.movSpeedRate /= slowRate;
                break;
            case "Frozen":
                target.aniPlayer.speedRate = frozenSpeedRate;
                break;
        }
        target.buffList.Remove(this);
    }

    //被直接销毁时（如 Destroy(buff)）撤销作用，并连同其物体一起销毁
    private void OnDestroy()
    {
        if (!ended)
        {
            End();
            Destroy(gameObject);
        }
    }
}
