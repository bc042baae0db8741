// The host: it does the Unity host's part (Unity is not on these machines). It makes the scene's one
// object, GameManager, runs frames of 1/60 s on the engine stand-in, and reads commands from standard
// input, one a line, printing what the screen would show.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Reads commands from standard input one line at a time, echoes each one, and passes it to Run,
/// which dispatches it to a handler. Each handler returns null on success, or an error text that is
/// printed after "?". The handlers step the engine, hold keys, send button methods to panels, place
/// characters, set their AI values, or print the current state. Game time moves forward only
/// through Frames or a single Engine.Step, so no frame runs between commands. The placed list keeps
/// characters in spawn order and never drops an entry, so the numbers that param takes stay stable.
/// </summary>
static class Program
{
    /// <summary>
    /// The frame length used for every step; wait and key turn seconds into a count of these
    /// frames.
    /// </summary>
    const float frame = 1f / 60f;
    static readonly List<CharaCtl> placed = new List<CharaCtl>();
    static readonly CultureInfo inv = CultureInfo.InvariantCulture;

    static void Main()
    {
        Console.OutputEncoding = Encoding.UTF8;
        new GameObject("GameManager").AddComponent<GameManager>();
        // One frame before the first command, so that GameManager's Start has run; its Awake
        // already ran inside AddComponent.
        Engine.Step(frame);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Spaces and tabs both separate words, and runs of them count as one; blank lines and
            // lines starting with # are skipped without an echo.
            string[] args = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (args.Length == 0 || args[0].StartsWith("#")) continue;
            Console.WriteLine("> " + line.Trim());
            string error = Run(args);
            if (error != null) Console.WriteLine("  ? " + error);
        }
    }

    static void Frames(float seconds)
    {
        // Rounds to the nearest whole frame and never steps fewer than one: 0.5 s gives 30 frames,
        // while 0 or 0.005 s gives 1.
        int count = Math.Max(1, (int)Math.Round(seconds / frame));
        for (int i = 0; i < count; i++) Engine.Step(frame);
    }

    static bool Number(string s, out float value)
    {
        // Uses the invariant culture, so "0.5" parses the same whatever the machine's locale;
        // signs and exponents are accepted.
        return float.TryParse(s, NumberStyles.Float, inv, out value);
    }

    static string Run(string[] a)
    {
        float s;
        switch (a[0])
        {
            case "wait":
                if (a.Length != 2 || !Number(a[1], out s) || s < 0) return "usage: wait S (seconds)";
                Frames(s);
                return null;
            case "key":
                KeyCode key;
                if (a.Length < 2 || a.Length > 3) return "usage: key K [S]";
                // Key names are matched without regard to case; Enum.TryParse also accepts a bare
                // number, so digits are refused separately.
                if (!Enum.TryParse(a[1], true, out key) || int.TryParse(a[1], out _)) return "no key named " + a[1];
                s = frame;
                // Without S the key is held for one frame; for example "key Space 0.5" holds it
                // for 30 frames.
                if (a.Length == 3 && (!Number(a[2], out s) || s <= 0)) return "usage: key K [S] (S > 0 seconds)";
                Input.SetKey(key, true);
                Frames(s);
                Input.SetKey(key, false);
                // The extra step after the release means a key command always takes its hold
                // frames plus one.
                Engine.Step(frame);
                return null;
            case "click":
                return Click(a);
            case "spawn":
                return Spawn(a);
            case "param":
                int n;
                // N is the 1-based number that spawn printed; VALUE must parse as a float, and an
                // existing KEY is overwritten.
                if (a.Length != 4 || !int.TryParse(a[1], out n) || !Number(a[3], out s)) return "usage: param N KEY VALUE";
                if (n < 1 || n > placed.Count) return "no placed chara " + a[1] + " (placed: " + placed.Count + ")";
                if (placed[n - 1] == null) return "placed chara " + n + " is gone";
                placed[n - 1].aiParamDic[a[2]] = s;
                return null;
            case "show":
                Show();
                return null;
            default:
                return "unknown command " + a[0] + " (wait, key, click, spawn, param, show)";
        }
    }

    static bool HasMethod(Component c, string name)
    {
        // Searches from the component's own class upward but stops before MonoBehaviour, and
        // counts only parameterless methods, which are the ones Engine.Call can invoke.
        for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            if (t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null) return true;
        }
        return false;
    }

    static string Click(string[] a)
    {
        int n = 0;
        // n stays 0 when no row is given; in that case the method is looked for on the panel's own
        // object.
        if (a.Length < 2 || a.Length > 3 || (a.Length == 3 && (!int.TryParse(a[2], out n) || n < 1))) return "usage: click M [N]";
        PanelCtl top = PanelCtl.TopPanel();
        if (top == null) return "no panel open";
        GameObject target = null;
        if (a.Length == 2)
        {
            if (top.GetComponents<MonoBehaviour>().Any(c => HasMethod(c, a[1]))) target = top.gameObject;
            else return top.name + " has no button " + a[1];
        }
        else
        {
            // Rows are child objects in depth-first hierarchy order, excluding the panel object
            // itself; Distinct makes an object with two matching behaviours count once, so "click
            // OnPick 2" picks the second such object.
            List<GameObject> rows = top.GetComponentsInChildren<MonoBehaviour>()
                .Where(c => c.gameObject != top.gameObject && HasMethod(c, a[1]))
                .Select(c => c.gameObject).Distinct().ToList();
            if (n > rows.Count) return top.name + " has " + rows.Count + " rows with " + a[1];
            target = rows[n - 1];
        }
        // Every behaviour on the target that has the method receives it, and then one frame runs
        // so its effects show.
        target.SendMessage(a[1]);
        Engine.Step(frame);
        return null;
    }

    static string Spawn(string[] a)
    {
        float x, z;
        int team = 2;
        if (a.Length < 4 || !Number(a[2], out x) || !Number(a[3], out z)) return "usage: spawn NAME X Z [TEAM] [TAGS...]";
        int tagStart = 4;
        // A fifth word counts as the team only if it parses as an integer; otherwise it becomes
        // the first tag. A failed parse leaves team at 0, so the else branch restores 2. For
        // example, "spawn Slime 1 2 boss" gives team 2 with the tag "boss".
        if (a.Length > 4 && int.TryParse(a[4], out team)) tagStart = 5;
        else team = 2;
        if (team != 1 && team != 2) return "team is 1 or 2";
        BattlePanelCtl battle = BattlePanelCtl.lastBattlePanel;
        if (battle == null) return "no battle open";
        // Checks that the prefab exists before CreateChara is called.
        if (Resources.Load<GameObject>("Chara/" + a[1]) == null) return "no chara named " + a[1];
        CharaCtl chara = battle.Team(team).CreateChara(new Vector3(x, 0, z), a[1]);
        // The tags are joined by single spaces, or left empty when none were given; they are set
        // before any further frame runs.
        chara.aiStartTag = string.Join(" ", a.Skip(tagStart));
        placed.Add(chara);
        Console.WriteLine("  placed " + placed.Count + ": " + a[1] + " team " + team);
        return null;
    }

    static string Path(Transform t, Transform root)
    {
        string path = t.name;
        // Joins names from t upward with "/", leaving out root: a text at Panel/Top/Title gives
        // "Top/Title".
        for (Transform p = t.parent; p != null && p != root; p = p.parent) path = p.name + "/" + path;
        return path;
    }

    static string F(float v)
    {
        // Gives at most two decimals and drops trailing zeros, so 2 prints as "2" and 3.14159 as
        // "3.14".
        return v.ToString("0.##", inv);
    }

    // An item icon: its item, * when chosen, its count, its scale when not 1, its position.
    static string Icon(ItemUICtl i)
    {
        Vector2 p = i.rectTrs.anchoredPosition;
        float scale = i.transform.localScale.x;
        // When the sprite name has no '@', IndexOf returns -1 and the whole name is kept. The
        // Replace calls turn a negative zero such as "(-0, 12)" into "(0, 12)".
        return i.icon.name.Substring(i.icon.name.IndexOf('@') + 1) + (i.group != null && i.group.index == i.index ? "*" : "") +
            (i.numObj.activeSelf ? " x" + i.text.text : "") + (Math.Abs(scale - 1) > 0.01f ? " " + F(scale) + "x" : "") +
            (" (" + F(p.x) + ", " + F(p.y) + ")").Replace("-0,", "0,").Replace("-0)", "0)");
    }

    static void Show()
    {
        // Only panels on active objects are listed, in creation order.
        foreach (PanelCtl panel in UnityEngine.Object.FindObjectsOfType<PanelCtl>())
        {
            Console.WriteLine("[" + panel.name + "]" + (panel.lockState ? " (under another panel)" : ""));
            foreach (Text text in panel.GetComponentsInChildren<Text>())
            {
                // Rich-text tags are stripped, so "<b>5</b>" prints as "5"; texts that end up
                // empty are skipped.
                string shown = Regex.Replace(text.text ?? "", "<[^>]+>", "");
                if (shown != "") Console.WriteLine("  " + Path(text.transform, panel.transform) + ": " + shown);
            }
            // Icons are grouped by their parent's path, so each grid prints on one line, in the
            // order its first icon appears.
            foreach (IGrouping<string, ItemUICtl> icons in panel.GetComponentsInChildren<ItemUICtl>().GroupBy(i => Path(i.transform.parent, panel.transform)))
            {
                Console.WriteLine("  " + icons.Key + " icons: " + string.Join("  ", icons.Select(Icon)));
            }
        }
        foreach (CharaCtl c in CharaCtl.charaList)
        {
            Vector3 p = c.transform.position;
            string buffs = string.Join(",", c.buffList.Select(b => b.buffName));
            Console.WriteLine(c.info.name + "  team " + c.info.team + "  hp " + F(c.info.hp) + "/" + F(c.info.maxHp) +
                "  sp " + F(c.info.sp) + "  shield " + F(c.info.shield) + "/" + F(c.info.maxShield) +
                "  gold " + c.info.gold + "  ani " + c.aniPlayer.preAniName +
                "  pos (" + F(p.x) + ", " + F(p.y) + ", " + F(p.z) + ")" + (buffs != "" ? "  buffs " + buffs : ""));
        }
        foreach (DamageNumCtl num in UnityEngine.Object.FindObjectsOfType<DamageNumCtl>())
        {
            Vector3 p = num.transform.position;
            Console.WriteLine("damage " + F(num.value) + " at (" + F(p.x) + ", " + F(p.y) + ", " + F(p.z) + ")");
        }
    }
}
