/*
 * Sets up and tears down a standalone battle. OnAwake records itself as lastBattlePanel, switches
 * GameManager to standalone battle state, builds the BattleScene level, its map nodes and two
 * teams, then creates the player. CreatePlayer spawns the team 1 character with HUD and backpack,
 * sorts the StartKit items into weapon, equipment, ornament and backpack lists, and schedules
 * WearKit as a task. CallDestroy clears both teams, the level, map objects and camera binds before
 * destroying the panel.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 战斗面板：单机战斗，两支队伍、关卡根节点，创建玩家角色及其武器、装备、饰品与背包
/// </summary>
public class BattlePanelCtl : PanelCtl
{
    public static BattlePanelCtl lastBattlePanel;
    /// <summary>
    /// AI的难度系数
    /// </summary>
    public static float difficultyLevelRate = 1;

    public TeamManagerCtl team1;
    public TeamManagerCtl team2;
    /// <summary>
    /// 战斗所在的关卡根节点
    /// </summary>
    public SceneCtl sceneCtl;

    public static BattlePanelCtl Create()
    {
        return Create<BattlePanelCtl>();
    }

    public override void OnAwake()
    {
        // Static, so only the most recent panel is reachable; OnDestroy sets it back to null.
        lastBattlePanel = this;
        GameManager.mode = GameManager.Mode.Standalone;
        GameManager.gameState = GameManager.GameState.Battle;

        sceneCtl = SceneCtl.Create("BattleScene");
        MapNodeCtl.Create("MapNode", sceneCtl.transform);
        team1 = new TeamManagerCtl(1);
        team2 = new TeamManagerCtl(2);

        CreatePlayer();
    }

    public TeamManagerCtl Team(int team)
    {
        // Any number other than 1 maps to team 2.
        return team == 1 ? team1 : team2;
    }

    /// <summary>
    /// 队伍1的玩家角色，由player1Ctl操控，带HUD、背包与初始物品
    /// </summary>
    void CreatePlayer()
    {
        // The player spawns at the origin in team 1.
        CharaCtl chara = team1.CreateChara(Vector3.zero, "Chara", false);
        chara.controler = GameManager.player1Ctl;
        chara.info.name = GameManager.languagePack.charaInfo.Get("Chara");

        UIBindCtl hud = Game.Instantiate<UIBindCtl>(Game.UIObj("PlayerHUD"));
        hud.transform.SetParent(transform, false);
        // The HUD follows the character's shape collider.
        hud.bind = chara.shapeCollider;
        chara.uiBindCtl = hud;

        BackpackUICtl backpackCtl = BackpackUICtl.Create(chara);
        backpackCtl.transform.SetParent(hud.transform, false);
        chara.backpackCtl = backpackCtl;

        foreach (ItemInfo itemInfo in LoadStartKit())
        {
            switch (itemInfo.itemBase.kind)
            {
                case ItemBase.Kind.Wepon:
                    CharaCtl.EquipInfo wepon = new CharaCtl.EquipInfo(itemInfo.itemBase);
                    chara.weponList.Add(wepon);
                    ItemUICtl.Create(hud.weponRoot, wepon, hud.weponGroup);
                    break;
                case ItemBase.Kind.Equip:
                    chara.equipList.Add(new CharaCtl.EquipInfo(itemInfo.itemBase));
                    break;
                case ItemBase.Kind.Ornament:
                    chara.ornamentList.Add(new CharaCtl.EquipInfo(itemInfo.itemBase));
                    break;
                default:
                    // Anything not a weapon, equipment or ornament goes to the backpack; weapons
                    // also get a HUD slot icon, while equipment and ornaments only enter their
                    // lists.
                    ItemUICtl.Create(backpackCtl, itemInfo, ref backpackCtl.itemList).RenewNum();
                    break;
            }
        }

        GameManager.myChara = chara;
        GameManager.instance.cameraLockCtl.AddBind(chara.transform);
        //下一帧再穿戴，待其AI的Start设好基础属性
        GameManager.AddTask(0, new EventInfo(e => WearKit(chara)));
    }

    /// <summary>
    /// Resources/Item/StartKit.txt：每行一件"名称 [数量]"（武器按栏位顺序）
    /// </summary>
    static List<ItemInfo> LoadStartKit()
    {
        List<ItemInfo> kit = new List<ItemInfo>();
        foreach (string rawLine in Resources.Load<TextAsset>("Item/StartKit").text.Split('\n'))
        {
            string line = rawLine.Trim();
            if (line == string.Empty || line.StartsWith("#")) continue;
            string[] cells = line.Split(' ');
            // Count defaults to 1 when a line has only a name; "Name 3" gives 3, and a non-numeric
            // count makes int.Parse throw.
            kit.Add(new ItemInfo(ItemBase.Get(cells[0]), cells.Length > 1 ? int.Parse(cells[1]) : 1));
        }
        return kit;
    }

    /// <summary>
    /// 穿戴0号武器、装备与饰品；新角色生命与护盾全满
    /// </summary>
    static void WearKit(CharaCtl chara)
    {
        foreach (CharaCtl.EquipInfo equipInfo in chara.equipList)
        {
            equipInfo.Wear(chara);
        }
        foreach (CharaCtl.EquipInfo equipInfo in chara.ornamentList)
        {
            equipInfo.Wear(chara);
        }
        // The kit must contain at least one weapon; index 0 becomes the active one.
        CharaCtl.EquipInfo wepon = chara.weponList[0];
        chara.lastWepon = wepon;
        wepon.Wear(chara);
        chara.modelPrefix = wepon.modelPrefix;
        // The idle clip takes the weapon's model prefix; SetDefault swaps it in if the old idle is
        // playing.
        chara.aniPlayer.SetDefault(wepon.modelPrefix + "Idle");
        chara.uiBindCtl.SwapWeponUI(0, wepon);
        chara.WearEquipRecall(wepon);
        // Set after all Wear calls, so hp and shield equal the max values as they stand after
        // wearing.
        chara.info.hp = chara.info.maxHp;
        chara.info.shield = chara.info.maxShield;
    }

    /// <summary>
    /// 结束战斗：销毁两队角色、关卡与本面板
    /// </summary>
    public void CallDestroy()
    {
        team1.Clear();
        team2.Clear();
        Destroy(sceneCtl.gameObject);
        MapNodeCtl.DestroyPubObjs();
        // Camera binds are cleared so the camera no longer tracks transforms of destroyed
        // characters.
        GameManager.instance.cameraLockCtl.bindList.Clear();
        Destroy(gameObject);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        lastBattlePanel = null;
    }
}
