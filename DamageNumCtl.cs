/*
 * Holds a damage value at a world position and moves it upward at 0.6 units per world second. It
 * is destroyed after one second, so it ends about 0.6 units above its start.
 */
using UnityEngine;

/// <summary>
/// 伤害数字：显示1秒（世界时间）后消失
/// </summary>
public class DamageNumCtl : MonoBehaviour
{
    public float value;

    private const float riseSpeed = 0.6f;
    private float lifeTime = 1f;

    public static DamageNumCtl Create(Vector3 position, float value)
    {
        GameObject obj = new GameObject("DamageNum");
        obj.transform.position = position;
        GameManager.SetObjParent(obj.transform);
        DamageNumCtl ctl = obj.AddComponent<DamageNumCtl>();
        ctl.value = value;
        return ctl;
    }

    private void Update()
    {
        float dt = Game.WorldDeltaTime();
        transform.position += Vector3.up * riseSpeed * dt;
        lifeTime -= dt;
        if (lifeTime <= 0)
        {
            Destroy(gameObject);
        }
    }
}
