/*
 * A level root that registers itself as lastSceneCtl on Awake and clears it on destroy, so
 * GameManager.SetObjParent puts world objects under it while it exists.
 */
using UnityEngine;

/// <summary>
/// 关卡场景：世界对象的关卡根节点，存活时为lastSceneCtl
/// </summary>
public class SceneCtl : MonoBehaviour
{
    public static SceneCtl lastSceneCtl;

    /// <summary>
    /// 在GameManager.objRoot下创建关卡根节点
    /// </summary>
    public static SceneCtl Create(string sceneName)
    {
        GameObject obj = new GameObject(sceneName);
        obj.transform.SetParent(GameManager.objRoot, false);
        return obj.AddComponent<SceneCtl>();
    }

    void Awake()
    {
        lastSceneCtl = this;
    }

    void OnDestroy()
    {
        lastSceneCtl = null;
    }
}
