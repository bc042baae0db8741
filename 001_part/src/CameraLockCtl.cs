using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 镜头锁定：跟随bindList的平均位置，缩放与震动（不渲染）
/// </summary>
public class CameraLockCtl : MonoBehaviour
{
    /// <summary>What the camera follows (mean position).</summary>
    public List<Transform> bindList = new List<Transform>();
    /// <summary>The camera's distance from the followed point.</summary>
    static readonly Vector3 offset = new Vector3(0, 6, -10);
    /// <summary>How fast the camera catches up (per second).</summary>
    const float followSpeed = 5;

    /// <summary>The followed point without shake.</summary>
    Vector3 lockPosition;
    /// <summary>Zoom factor now (1 = normal, larger = closer).</summary>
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

    /// <summary>Zooms to zoom within time seconds (real time): mode 2 eased, else linear.</summary>
    public void Zoom(float zoom, float time, int mode)
    {
        zoomFrom = this.zoom;
        zoomTo = zoom;
        zoomTime = time;
        zoomTimer = 0;
        zoomMode = mode;
    }

    /// <summary>Shakes the camera by up to amplitude, fading out over time seconds.</summary>
    public void Shock(Vector3 amplitude, float time)
    {
        shockAmplitude = amplitude;
        shockTime = time;
        shockTimer = 0;
    }

    void LateUpdate()
    {
        float dt = Time.unscaledDeltaTime;

        if (zoomTimer < zoomTime)
        {
            zoomTimer += dt;
            float t = Mathf.Clamp01(zoomTimer / zoomTime);
            if (zoomMode == 2)
            {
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
            lockPosition = Vector3.Lerp(lockPosition, sum / bindList.Count, Mathf.Clamp01(dt * followSpeed));
        }
        transform.position = lockPosition + offset / zoom + shock;
    }
}
