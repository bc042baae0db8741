/*
 * Moves the camera object each LateUpdate toward the average position of the tracked transforms,
 * adding an offset scaled by zoom and a decaying random shake. Zoom and Shock only record start
 * values and reset their timers; LateUpdate advances both with unscaled time, so they keep running
 * when world time is slowed or paused. Destroyed transforms are pruned from bindList before
 * averaging, and with none left the camera holds its last lock point.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 镜头锁定：跟随bindList的平均位置，缩放与震动（不渲染）
/// </summary>
public class CameraLockCtl : MonoBehaviour
{
    /// <summary>
    /// 镜头跟随的对象（取平均位置）
    /// </summary>
    public List<Transform> bindList = new List<Transform>();
    /// <summary>
    /// 镜头与跟随点的距离
    /// </summary>
    static readonly Vector3 offset = new Vector3(0, 6, -10);
    /// <summary>
    /// 镜头追赶速度（每秒）
    /// </summary>
    const float followSpeed = 5;

    /// <summary>
    /// 不含震动的跟随点
    /// </summary>
    Vector3 lockPosition;
    /// <summary>
    /// 当前缩放（1为正常，越大越近）
    /// </summary>
    float zoom = 1;
    float zoomFrom = 1;
    float zoomTo = 1;
    float zoomTime;
    float zoomTimer;
    int zoomMode;

    Vector3 shockAmplitude;
    float shockTime;
    float shockTimer;

    public void AddBind(Transform trs)
    {
        bindList.Add(trs);
    }

    /// <summary>
    /// time秒（真实时间）内缩放到zoom：mode为2缓动，否则线性
    /// </summary>
    public void Zoom(float zoom, float time, int mode)
    {
        zoomFrom = this.zoom;
        zoomTo = zoom;
        zoomTime = time;
        zoomTimer = 0;
        zoomMode = mode;
    }

    /// <summary>
    /// 震动镜头，幅度至多amplitude，time秒内渐弱
    /// </summary>
    public void Shock(Vector3 amplitude, float time)
    {
        shockAmplitude = amplitude;
        shockTime = time;
        shockTimer = 0;
    }

    void LateUpdate()
    {
        float dt = Time.unscaledDeltaTime;

        if (zoomTimer <= zoomTime)
        {
            zoomTimer += dt;
            float t = zoomTime > 0 ? Mathf.Clamp01(zoomTimer / zoomTime) : 1;
            if (zoomMode == 2)
            {
                // Ease-out curve: t = 0.5 gives 1 − 0.25 = 0.75, so most of the zoom happens
                // early.
                t = 1 - (1 - t) * (1 - t);
            }
            zoom = Mathf.Lerp(zoomFrom, zoomTo, t);
        }

        Vector3 shock = Vector3.zero;
        if (shockTimer < shockTime)
        {
            shockTimer += dt;
            float rate = 1 - Mathf.Clamp01(shockTimer / shockTime);
            shock = new Vector3(Random.Range(-1f, 1f) * shockAmplitude.x, Random.Range(-1f, 1f) * shockAmplitude.y, Random.Range(-1f, 1f) * shockAmplitude.z) * rate;
        }

        bindList.RemoveAll(t => t == null);
        if (bindList.Count > 0)
        {
            Vector3 sum = Vector3.zero;
            foreach (Transform trs in bindList)
            {
                sum += trs.position;
            }
            // Exponential smoothing: at 60 fps, dt × followSpeed ≈ 0.083, so each frame closes
            // about 8% of the remaining gap.
            lockPosition = Vector3.Lerp(lockPosition, sum / bindList.Count, Mathf.Clamp01(dt * followSpeed));
        }
        // Dividing offset by zoom pulls the camera closer as zoom grows: zoom 2 gives an offset of
        // (0, 3, -5).
        transform.position = lockPosition + offset / zoom + shock;
    }
}
