/*
 * Scene-wide coordinator. Awake resets the statics and builds the object and UI roots, both input
 * maps and the camera. Start loads the English language pack, rebuilds the key-name table, binds
 * both players' keys and opens the title panel. ApplyKeyConfig must come after LoadKeyConfigList
 * because it looks key names up in the table that call fills. Each frame Update fires any due
 * delayed tasks, then in battle opens the menu on player 1's Menu key, stopping both world and
 * Unity time.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 游戏管理：场景唯一的对象。加载语言包与按键设置，打开标题，运行延时任务，战斗中按菜单键打开菜单
/// </summary>
public class GameManager : MonoBehaviour
{
    public enum Mode
    {
        None,
        Standalone,
        Server,
    }

    public enum GameState
    {
        None,
        Title,
        Battle,
    }

    public static GameManager instance;
    public static CharaCtl myChara;
    public static LanguagePack languagePack;
    public static PlayerCtl player1Ctl;
    public static PlayerCtl player2Ctl;
    public static Mode mode;
    public static GameState gameState;
    public static int myPlayerID;
    /// <summary>
    /// 世界对象的父节点
    /// </summary>
    public static Transform objRoot;
    public static Transform uiRoot;

    /// <summary>
    /// 网络端（单机时为null）
    /// </summary>
    public NetClient client;
    public NetServer server;
    public UdpCommunicator udpCommunicator;
    /// <summary>
    /// 各端角色，按玩家id（单机时为空）
    /// </summary>
    public Dictionary<int, CharaCtl> playerDic = new Dictionary<int, CharaCtl>();
    public CameraLockCtl cameraLockCtl;

    /// <summary>
    /// A pending delayed call: timer accumulates seconds from the chosen clock until it reaches
    /// delay.
    /// </summary>
    class TaskInfo
    {
        public float delay;
        public float timer;
        public EventInfo task;
        public bool worldTime;
    }

    List<TaskInfo> taskList = new List<TaskInfo>();

    void Awake()
    {
        // Statics outlive a scene, so each new scene resets them here.
        instance = this;
        Game.worldTimeScale = 1;
        myChara = null;
        mode = Mode.None;
        gameState = GameState.None;
        objRoot = new GameObject("ObjRoot").transform;
        uiRoot = new GameObject("UIRoot").transform;
        player1Ctl = new PlayerCtl();
        player2Ctl = new PlayerCtl();
        cameraLockCtl = new GameObject("Camera").AddComponent<CameraLockCtl>();
    }

    void Start()
    {
        languagePack = LanguagePack.Load("English");
        //LoadKeyConfigList会向nameEnumDic添加按键名：新场景先清空
        KeySetting.nameEnumDic.Clear();
        KeyConfigPanelCtl.LoadKeyConfigList();
        ApplyKeyConfig();
        TitlePanelCtl.Create();
    }

    /// <summary>
    /// 把按键设置的键交给player1Ctl与player2Ctl
    /// </summary>
    public void ApplyKeyConfig()
    {
        player1Ctl.ApplyKeyList(KeyConfigPanelCtl.Player1keyList);
        player2Ctl.ApplyKeyList(KeyConfigPanelCtl.Player2keyList);
    }

    /// <summary>
    /// delay秒后执行task，按世界时间（worldTime）或真实时间
    /// </summary>
    public static void AddTask(float delay, EventInfo task, bool worldTime = true)
    {
        // The timer starts at 0, so a delay of 0 fires on the next RunTasks pass.
        instance.taskList.Add(new TaskInfo { delay = delay, task = task, worldTime = worldTime });
    }

    /// <summary>
    /// 世界对象放到打开的关卡下（随之销毁），否则放到objRoot下
    /// </summary>
    public static void SetObjParent(Transform trs, bool worldPositionStays = true)
    {
        trs.SetParent(SceneCtl.lastSceneCtl != null ? SceneCtl.lastSceneCtl.transform : objRoot, worldPositionStays);
    }

    void Update()
    {
        RunTasks();

        // lockState is set while another panel sits above the battle panel, so the menu cannot
        // open on top of it; KeyDownOnce claims the key for this frame.
        if (gameState == GameState.Battle && !BattlePanelCtl.lastBattlePanel.lockState && player1Ctl.KeyDownOnce(KeyEnum.Menu))
        {
            Game.worldTimeScale = 0;
            Time.timeScale = 0;
            MenuPanel.Create(BattlePanelCtl.lastBattlePanel);
        }
    }

    void RunTasks()
    {
        // Looping over a copy lets due tasks be removed here and lets invoked tasks call AddTask;
        // tasks added during the pass start counting on the next frame.
        foreach (TaskInfo taskInfo in taskList.ToArray())
        {
            taskInfo.timer += taskInfo.worldTime ? Game.WorldDeltaTime() : Time.unscaledDeltaTime;
            if (taskInfo.timer >= taskInfo.delay)
            {
                taskList.Remove(taskInfo);
                taskInfo.task.Invoke();
            }
        }
    }
}
