/*
 * A sprite fragment that spins addAngle degrees per second, falls under constant gravity until it
 * rests at height 0, and is destroyed after two seconds. All three use world time, so the fragment
 * freezes while the world is paused.
 */
using UnityEngine;

/// <summary>
/// 角色死亡时碎裂飞散的身体部件，边转边落，一段时间后消失
/// </summary>
public class PartBreakCtl : MonoBehaviour
{
    /// <summary>
    /// 每秒旋转角度
    /// </summary>
    public float addAngle = 0f;

    private const float gravityValue = 9.81f;
    private float lifeTime = 2f;
    private float fallSpeed = 0f;

    /// <summary>
    /// 在pos处以sprite创建碎片
    /// </summary>
    public static PartBreakCtl Create(Vector3 pos, Sprite sprite)
    {
        GameObject obj = new GameObject("PartBreak");
        GameManager.SetObjParent(obj.transform, false);
        obj.transform.position = pos;
        obj.AddComponent<SpriteRenderer>().sprite = sprite;
        return obj.AddComponent<PartBreakCtl>();
    }

    private void Update()
    {
        float dt = Game.WorldDeltaTime();
        Vector3 angles = transform.localEulerAngles;
        angles.z += addAngle * dt;
        transform.localEulerAngles = angles;

        fallSpeed += gravityValue * dt;
        Vector3 pos = transform.position;
        pos.y -= fallSpeed * dt;
        // Landing clamps to y = 0 and clears fall speed, so the speed does not keep building while
        // the fragment rests.
        if (pos.y <= 0f)
        {
            pos.y = 0f;
            fallSpeed = 0f;
        }
        transform.position = pos;

        lifeTime -= dt;
        if (lifeTime <= 0f)
        {
            Destroy(gameObject);
        }
    }
}
