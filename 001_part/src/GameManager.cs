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
    /// <summary>The local player's chara.</summary>
    public static CharaCtl myChara;
    public static LanguagePack languagePack;
    public static PlayerCtl player1Ctl;
    public static PlayerCtl player2Ctl;
    public static Mode mode;
    public static GameState gameState;
    public static int myPlayerID;
    /// <summary>Parent of the world objects.</summary>
    public static Transform objRoot;
    /// <summary>Parent of the panels and UI.</summary>
    public static Transform uiRoot;

    /// <summary>Network peers (null in a standalone game).</summary>
    public NetClient client;
    public NetServer server;
    public UdpCommunicator udpCommunicator;
    /// <summary>The peers' charas by player id (empty in a standalone game).</summary>
    public Dictionary<int, CharaCtl> playerDic = new Dictionary<int, CharaCtl>();
    public CameraLockCtl cameraLockCtl;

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
        // LoadKeyConfigList adds the key names to nameEnumDic: a new scene starts it afresh
        KeySetting.nameEnumDic.Clear();
        KeyConfigPanelCtl.LoadKeyConfigList();
        ApplyKeyConfig();
        TitlePanelCtl.Create();
    }

    /// <summary>Gives player1Ctl and player2Ctl the keys of the key settings.</summary>
    public void ApplyKeyConfig()
    {
        player1Ctl.ApplyKeyList(KeyConfigPanelCtl.Player1keyList);
        player2Ctl.ApplyKeyList(KeyConfigPanelCtl.Player2keyList);
    }

    /// <summary>Runs task after delay seconds of world time (worldTime) or of real time.</summary>
    public static void AddTask(float delay, EventInfo task, bool worldTime = true)
    {
        instance.taskList.Add(new TaskInfo { delay = delay, task = task, worldTime = worldTime });
    }

    /// <summary>Puts a world object under the open level (it goes with it), else under objRoot.</summary>
    public static void SetObjParent(Transform trs, bool worldPositionStays = true)
    {
        trs.SetParent(SceneCtl.lastSceneCtl != null ? SceneCtl.lastSceneCtl.transform : objRoot, worldPositionStays);
    }

    void Update()
    {
        RunTasks();

        if (gameState == GameState.Battle && !BattlePanelCtl.lastBattlePanel.lockState && player1Ctl.KeyDownOnce(KeyEnum.Menu))
        {
            Game.worldTimeScale = 0;
            Time.timeScale = 0;
            MenuPanel.Create(BattlePanelCtl.lastBattlePanel);
        }
    }

    void RunTasks()
    {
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
