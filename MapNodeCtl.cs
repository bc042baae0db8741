/*
 * Each node registers itself as preMapNode on Awake. When destroyed, it destroys the objects that
 * other code put in its allObjList. Objects shared across nodes go in the static list, which only
 * DestroyPubObjs empties.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 地图节点：当前所在的一段关卡，节点销毁时一并销毁属于它的对象
/// </summary>
public class MapNodeCtl : MonoBehaviour
{
    /// <summary>
    /// 玩家所在的节点
    /// </summary>
    public static MapNodeCtl preMapNode;
    /// <summary>
    /// 节点的召唤阵（前进之路），开着时有值
    /// </summary>
    public static Transform lastSummonCircle;
    /// <summary>
    /// 不属于任何节点的世界对象；战斗结束时销毁（DestroyPubObjs）
    /// </summary>
    public static List<GameObject> pubAllObjList = new List<GameObject>();

    /// <summary>
    /// 本节点的世界对象，随节点销毁
    /// </summary>
    public List<GameObject> allObjList = new List<GameObject>();

    /// <summary>
    /// 在parent下创建节点nodeName并进入
    /// </summary>
    public static MapNodeCtl Create(string nodeName, Transform parent)
    {
        GameObject obj = new GameObject(nodeName);
        obj.transform.SetParent(parent, false);
        // When the hierarchy is active, AddComponent runs Awake at once, so the new node is
        // already preMapNode when it is returned.
        return obj.AddComponent<MapNodeCtl>();
    }

    public static void DestroyPubObjs()
    {
        foreach (GameObject obj in pubAllObjList)
        {
            Destroy(obj);
        }
        // Emptied so the next round starts with no stale references.
        pubAllObjList.Clear();
    }

    void Awake()
    {
        preMapNode = this;
    }

    void OnDestroy()
    {
        foreach (GameObject obj in allObjList)
        {
            Destroy(obj);
        }
    }
}
