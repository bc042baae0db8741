using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 队伍：创建并管理一队角色
/// </summary>
public class TeamManagerCtl
{
    public int team;
    public List<CharaCtl> charaList = new List<CharaCtl>();

    public TeamManagerCtl(int team)
    {
        this.team = team;
    }

    /// <summary>
    /// 在pos处创建角色Resources/Chara/charaName，加入本队
    /// </summary>
    public CharaCtl CreateChara(Vector3 pos, string charaName, bool aiControl = true)
    {
        GameObject prefab = Resources.Load<GameObject>("Chara/" + charaName);
        if (prefab == null)
        {
            Debug.LogError("TeamManagerCtl: no chara prefab Chara/" + charaName);
            return null;
        }
        GameObject obj = Object.Instantiate(prefab);
        obj.name = charaName;
        if (GameManager.objRoot != null)
        {
            obj.transform.SetParent(GameManager.objRoot, false);
        }
        obj.transform.position = pos;
        CharaCtl chara = obj.GetComponent<CharaCtl>();
        if (chara == null)
        {
            Debug.LogError("TeamManagerCtl: prefab Chara/" + charaName + " has no CharaCtl");
            Object.Destroy(obj);
            return null;
        }
        chara.info.team = team;
        chara.teamManagerCtl = this;
        if (chara.ai != null)
        {
            chara.ai.aiControl = aiControl;
        }
        charaList.Add(chara);
        return chara;
    }

    /// <summary>
    /// 销毁本队全部角色
    /// </summary>
    public void Clear()
    {
        foreach (CharaCtl chara in charaList.ToArray())
        {
            if (chara != null)
            {
                Object.Destroy(chara.gameObject);
            }
        }
        charaList.Clear();
    }
}
