/*
 * Moves a character toward aimPosition on each Update call while move is set. Aim records the
 * target and the current animation playId. Update steps the local position by speed × dt, clamped
 * so it never overshoots, and stops within 0.05 units. Movement pauses, without clearing move,
 * while the character is hit, controlled, animation-locked or action-locked.
 */
using UnityEngine;

/// <summary>
/// 角色的寻路移动：move为真时走向目标点，到达后停下
/// </summary>
public class AimMove
{
    private readonly CharaCtl chara;
    /// <summary>
    /// 是否移动
    /// </summary>
    public bool move = false;
    /// <summary>
    /// 移动速度，大于0时代替角色的移动速度
    /// </summary>
    public float v = 0;
    /// <summary>
    /// 目标点
    /// </summary>
    public Vector3 aimPosition;

    private const float arriveDistance = 0.05f;
    //移动时不播放移动动画，动画换播后停止移动
    private bool keepAni = false;
    private int aniPlayId;

    public AimMove(CharaCtl chara)
    {
        this.chara = chara;
    }

    /// <summary>
    /// 以角色的移动速度走向目标点
    /// </summary>
    public void Aim(Vector3 position)
    {
        Aim(position, false, false);
    }

    /// <summary>
    /// 走向目标点；keepSpeed为真时沿用已设置的v，keepAni为真时保持当前动画
    /// </summary>
    public void Aim(Vector3 position, bool keepSpeed, bool keepAni)
    {
        aimPosition = position;
        this.keepAni = keepAni;
        // Saved so Update can cancel a keepAni move as soon as another clip starts playing.
        aniPlayId = chara.aniPlayer.playId;
        if (!keepSpeed)
        {
            v = 0;
        }
        move = true;
    }

    public void Update(float dt)
    {
        if (move && keepAni && chara.aniPlayer.playId != aniPlayId)
        {
            move = false;
        }
        if (!move || chara.hitState || chara.inControlState || chara.lockAniPlay || chara.actionLock)
        {
            return;
        }
        Transform transform = chara.transform;
        Vector3 delta = aimPosition - transform.localPosition;
        // Only a flying character with gravity off moves vertically; all others ignore the height
        // difference.
        bool hover = chara.info.fly && !chara.rigidbody.useGravity;
        if (!hover)
        {
            delta.y = 0;
        }
        float distance = delta.magnitude;
        if (distance <= arriveDistance)
        {
            move = false;
            // Returns to the default clip only if Move is playing, so any other clip is left alone
            // on arrival.
            if (chara.CheckAniName("Move"))
            {
                chara.aniPlayer.PlayDefault();
            }
            return;
        }
        float speed = v > 0 ? v : chara.info.movSpeed;
        if (speed <= 0 || dt <= 0)
        {
            return;
        }
        // Example: distance 2, speed 3, dt 0.1 moves 0.3 along the unit direction; at distance 0.2
        // it moves exactly 0.2 and arrives next update.
        transform.localPosition += delta / distance * Mathf.Min(distance, speed * dt);
        if (!keepAni && chara.inBaseState && !chara.CheckAniName("Move"))
        {
            chara.aniPlayer.Play(chara.ModAniName("Move"));
        }
    }
}
