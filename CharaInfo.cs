using UnityEngine;

/// <summary>
/// 角色属性
/// </summary>
public class CharaInfo
{
    public string name = "";
    public int lv = 1;
    public int soul = 0;
    /// <summary>
    /// 持有金钱（怪物为掉落金钱）
    /// </summary>
    public int gold = 0;

    public float hp = 100;
    public float maxHp = 100;
    public float sp = 100;

    /// <summary>
    /// 护盾
    /// </summary>
    public float shield = 30;
    public float maxShield = 30;
    /// <summary>
    /// 护盾每秒回复
    /// </summary>
    public float shieldRevSpeed = 10;

    public float atk = 1;
    public float def = 0;
    /// <summary>
    /// 真实攻击力倍率
    /// </summary>
    public float atkRate = 1;

    /// <summary>
    /// 基础攻击速度
    /// </summary>
    public float baseAtkSpeed = 1;
    /// <summary>
    /// 基础移动速度
    /// </summary>
    public float baseMovSpeed = 0;
    /// <summary>
    /// 移动速度比例（减速等效果）
    /// </summary>
    public float movSpeedRate = 1;
    /// <summary>
    /// 硬直时间
    /// </summary>
    public float converselyTime = 0.5f;

    /// <summary>
    /// 飞行单位
    /// </summary>
    public bool fly = false;
    /// <summary>
    /// 受力比例
    /// </summary>
    public float fRate = 1;
    /// <summary>
    /// 受控制比例
    /// </summary>
    public float ctlRate = 1;
    /// <summary>
    /// 队伍 1 玩家方 2 敌方
    /// </summary>
    public int team = 0;

    public float hpRate
    {
        // Clamped to 0..1, so hp above maxHp reads as 1 and negative hp reads as 0.
        get { return Mathf.Clamp01(hp / maxHp); }
    }

    public float shieldRate
    {
        get { return Mathf.Clamp01(shield / maxShield); }
    }

    /// <summary>
    /// 防御减伤比例
    /// </summary>
    public float defRate
    {
        // Reduction shrinks as def grows: def 10 gives 0.5 and def 30 gives 0.75. It never reaches
        // 1 for finite def.
        get { return def / (def + 10); }
    }

    /// <summary>
    /// 攻击速度
    /// </summary>
    public float atkSpeed
    {
        // Returns the base unchanged, so setting atkSpeed overwrites baseAtkSpeed.
        get { return baseAtkSpeed; }
        set { baseAtkSpeed = value; }
    }

    public float movSpeed
    {
        // For example, base 4 with rate 0.5 gives 2.
        get { return baseMovSpeed * movSpeedRate; }
    }
}
