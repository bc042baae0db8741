/*
 * Drives the engine for the tests from a fresh GameManager scene, in steps of 1/60 s, with helpers
 * to start a battle, press keys, click panel buttons, spawn characters, and query buffs and named
 * components. Test parallelization is turned off, and Start resets the engine state that the tests
 * share.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The host's part for the tests: a fresh scene with the GameManager, frames of 1/60 s, keys, buttons.
/// </summary>
static class World
{
    public const float frame = 1f / 60f;

    public static void Start(string saveFolder = null)
    {
        Engine.Reset();
        // Each run gets its own temp save folder unless one is given, so saves do not carry over
        // between tests.
        Game.saveFolder = saveFolder ?? Path.Combine(Path.GetTempPath(), "GameTests", Guid.NewGuid().ToString("N"));
        new GameObject("GameManager").AddComponent<GameManager>();
        Engine.Step(frame);
    }

    public static CharaCtl StartBattle()
    {
        Start();
        Click("StartGame");
        Run(0.1f);
        return GameManager.myChara;
    }

    public static void Run(float seconds)
    {
        // Seconds are rounded to whole frames, with at least one: 0.5 s gives 30 frames. Any
        // engine error fails the test once the frames have run.
        int count = Math.Max(1, (int)Math.Round(seconds / frame));
        for (int i = 0; i < count; i++) Engine.Step(frame);
        Assert.Empty(Engine.errors);
    }

    /// <summary>Runs frames until done holds (at most seconds); whether it held.</summary>
    public static bool RunUntil(Func<bool> done, float seconds)
    {
        // done is checked after each frame; a false result means time ran out.
        for (float t = 0; t < seconds; t += frame)
        {
            Run(frame);
            if (done()) return true;
        }
        return false;
    }

    public static bool HasBuff(CharaCtl chara, string buff)
    {
        return chara.buffList.Any(b => b != null && b.buffName == buff);
    }

    /// <summary>The live components of type T on objects named so.</summary>
    public static T[] All<T>(string name) where T : Component
    {
        return UnityEngine.Object.FindObjectsOfType<T>().Where(c => c.name == name).ToArray();
    }

    public static void Key(KeyCode key, float seconds = frame)
    {
        // The key is held for the given time, then released with one extra frame.
        Input.SetKey(key, true);
        Run(seconds);
        Input.SetKey(key, false);
        Run(frame);
    }

    public static void Click(string button)
    {
        // SendMessage calls the method named after the button on the top panel.
        PanelCtl.TopPanel().gameObject.SendMessage(button);
        Run(frame);
    }

    public static CharaCtl Spawn(string name, float x, float z = 0, int team = 2, string tags = "")
    {
        // The tags are set after the character is created, on team 2 unless another team is given.
        CharaCtl chara = BattlePanelCtl.lastBattlePanel.Team(team).CreateChara(new Vector3(x, 0, z), name);
        chara.aiStartTag = tags;
        return chara;
    }
}
