/*
 * Checks startup and the two script helpers: the title panel and language pack after World.Start,
 * the switch to a battle with Amy's initial setup, the order of MonoScriptBase hooks and its name
 * lookups, and the order in which MonoEvent runs its callbacks on the GameManager object.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
    [Fact]
    public void TitleStartsBattleWithAmy()
    {
        World.Start();
        Assert.IsType<TitlePanelCtl>(PanelCtl.TopPanel());
        Assert.NotNull(GameManager.languagePack);

        CharaCtl amy = World.StartBattle();
        Assert.NotNull(BattlePanelCtl.lastBattlePanel);
        Assert.Null(Object.FindObjectOfType<TitlePanelCtl>());
        Assert.Equal("Amy", amy.info.name);
        Assert.Equal(1, amy.info.team);
        // Amy is on team 1, driven by player 1 with AI off, and carries three weapons with the
        // first one current.
        Assert.Same(GameManager.player1Ctl, amy.controler);
        Assert.False(amy.ai.aiControl);
        Assert.Equal(3, amy.weponList.Count);
        Assert.Same(amy.weponList[0], amy.lastWepon);
        Assert.True(amy.info.hp > 0 && amy.info.sp > 0);
    }

    class Probe : MonoScriptBase
    {
        /// <summary>
        /// Counts how often each hook runs.
        /// </summary>
        public int awakeCount, startCount;
        public override void OnAwake() { awakeCount++; }
        public override void OnStart() { startCount++; }
    }

    [Fact]
    public void MonoScriptBaseRunsHooksAndKeepsLookups()
    {
        World.Start();
        var root = new GameObject("Root");
        var child = new GameObject("Label", typeof(Text));
        child.transform.SetParent(root.transform);
        Probe probe = root.AddComponent<Probe>();
        // OnAwake runs inside AddComponent; OnStart waits for the first frame.
        Assert.Equal(1, probe.awakeCount);
        Assert.Equal(0, probe.startCount);
        World.Run(World.frame);
        Assert.Equal(1, probe.startCount);

        // Get<T> with a name finds the child of that name and returns its component, transform or
        // object; with no name it returns the probe's own.
        Text text = probe.Get<Text>("Label");
        Assert.Same(child.GetComponent<Text>(), text);
        Assert.Same(child.transform, probe.Get<Transform>("Label"));
        Assert.Same(child, probe.Get<GameObject>("Label"));
        Assert.Same(root.transform, probe.Get<Transform>());
        // The same Text still comes back after the child is destroyed, so the lookup is cached.
        Object.Destroy(child);
        World.Run(World.frame);
        Assert.Same(text, probe.Get<Text>("Label"));
    }

    [Fact]
    public void MonoEventRunsItsEventsOnTheGameManager()
    {
        World.Start();
        string log = "";
        // The arguments are start, update, destroy and awake, in that order; awake fires inside
        // Create.
        MonoEvent monoEvent = MonoEvent.Create(new EventInfo(e => log += "start "), new EventInfo(e => log += "update "),
            new EventInfo(e => log += "destroy"), new EventInfo(e => log += "awake "));
        Assert.Same(GameManager.instance.gameObject, monoEvent.gameObject);
        Assert.Equal("awake ", log);
        World.Run(2 * World.frame);
        Assert.Equal("awake start update update ", log);
        // Destroy takes effect at the end of the frame, so a third update runs before destroy.
        Object.Destroy(monoEvent);
        World.Run(World.frame);
        Assert.Equal("awake start update update update destroy", log);
    }
}
