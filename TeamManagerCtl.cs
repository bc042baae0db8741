/*
 * Creates characters from Resources prefabs and stamps each with this team's number, a
 * back-reference to this manager and whether AI drives it. It keeps them in a list so that Clear
 * can destroy the whole team.
 */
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
        GameObject obj = Object.Instantiate(Resources.Load<GameObject>("Chara/" + charaName));
        // Parented first with its local layout kept, then moved to pos in world space.
        GameManager.SetObjParent(obj.transform, false);
        obj.transform.position = pos;
        CharaCtl chara = obj.GetComponent<CharaCtl>();
        chara.info.team = team;
        chara.teamManagerCtl = this;
        chara.ai.aiControl = aiControl;
        charaList.Add(chara);
        return chara;
    }

    /// <summary>
    /// 销毁本队全部角色
    /// </summary>
    public void Clear()
    {
        foreach (CharaCtl chara in charaList)
        {
            Object.Destroy(chara.gameObject);
        }
        charaList.Clear();
    }
}
