using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 地图节点：当前所在的一段关卡，节点销毁时一并销毁属于它的对象
/// </summary>
public class MapNodeCtl : MonoBehaviour
{
    /// <summary>The node the player is in.</summary>
    public static MapNodeCtl preMapNode;
    /// <summary>The summon circle (the way on) of the node, while one is open.</summary>
    public static Transform lastSummonCircle;
    /// <summary>World objects that belong to no node; destroyed when the battle ends (DestroyPubObjs).</summary>
    public static List<GameObject> pubAllObjList = new List<GameObject>();

    /// <summary>World objects of this node, destroyed with it.</summary>
    public List<GameObject> allObjList = new List<GameObject>();

    /// <summary>Makes the node nodeName under parent and enters it.</summary>
    public static MapNodeCtl Create(string nodeName, Transform parent)
    {
        GameObject obj = new GameObject(nodeName);
        obj.transform.SetParent(parent, false);
        return obj.AddComponent<MapNodeCtl>();
    }

    public static void DestroyPubObjs()
    {
        foreach (GameObject obj in pubAllObjList)
        {
            Destroy(obj);
        }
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
