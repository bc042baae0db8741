/*
 * Plays text-defined clips for one character and fires EventInfo callbacks as playback passes
 * named tags. LoadModel parses Resources/Ani/<model> once per model into a static cache. StartClip
 * switches the clip, increments playId and clears pending events. Update advances playTimer by dt
 * × speed × speedRate, forward or backward, and FireRange invokes the events whose tag times were
 * crossed. Callbacks may start another clip, so each step keeps the playId it began with and stops
 * once that id changes. Circle, Hold and Sleep modes bound forward playback to a tag range.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// 动画播放器：播放Resources/Ani/模型名.txt中的片段，时间经过标记时触发事件
/// 片段格式（一行一个）：名字 长度 loop|once 标记=时间 ...
/// </summary>
public class AniPlayer
{
    /// <summary>
    /// 动画片段
    /// </summary>
    public class Clip
    {
        public string name;
        public float length;
        public bool loop;
        public Dictionary<string, float> tags = new Dictionary<string, float>();

        /// <summary>
        /// 标记时间（秒），没有"end"标记时"end"为片段末尾
        /// </summary>
        public bool TryGetTag(string tag, out float time)
        {
            if (tags.TryGetValue(tag, out time))
            {
                return true;
            }
            // A missing tag yields 0 and false, except "end", which yields the clip length and
            // true; e.g. a 1.2 s clip without an end tag reports end = 1.2.
            time = tag == "end" ? length : 0;
            return tag == "end";
        }
    }

    private enum PlayMode
    {
        Normal,
        //在两个标记间循环
        Circle,
        //播放到标记后停住
        Hold,
        //播放到标记后速度置0
        Sleep,
    }

    private class PendingEvent
    {
        public EventInfo eventInfo;
        public float time;
        //标记不在片段中：片段结束时触发
        public bool atEnd;
    }

    /// <summary>
    /// Clip objects in this cache are shared by every AniPlayer built with the same model name.
    /// </summary>
    private static readonly Dictionary<string, Dictionary<string, Clip>> modelDic = new Dictionary<string, Dictionary<string, Clip>>();
    /// <summary>
    /// Holds model/clip pairs already warned about, so each missing clip logs only once.
    /// </summary>
    private static readonly HashSet<string> warnedSet = new HashSet<string>();

    private readonly CharaCtl chara;
    private readonly string modelName;

    /// <summary>
    /// 播放速度（负数倒放）
    /// </summary>
    public float speed = 1;
    /// <summary>
    /// 额外的速度比例
    /// </summary>
    public float speedRate = 1;
    /// <summary>
    /// 第一次更新时触发
    /// </summary>
    public EventInfo startEndEvent;

    private readonly Dictionary<string, Clip> clips;
    private readonly List<PendingEvent> events = new List<PendingEvent>();
    private Clip clip;
    private float sleepTimer = 0;
    private PlayMode mode = PlayMode.Normal;
    private string rangeFromTag;
    private string rangeToTag;
    private float rangeFrom;
    private float rangeTo;
    private EventInfo rangeEvent;
    private bool rangeDone;

    public AniPlayer(CharaCtl chara, string modelName)
    {
        this.chara = chara;
        this.modelName = modelName;
        clips = LoadModel(modelName);
    }

    /// <summary>
    /// 当前片段名
    /// </summary>
    public string preAniName { get; private set; } = "";
    /// <summary>
    /// 当前片段已播放的时间（秒）
    /// </summary>
    public float playTimer { get; private set; }
    /// <summary>
    /// 默认（待机）片段
    /// </summary>
    public string defaultName { get; private set; } = "Idle";
    /// <summary>
    /// 每次播放新片段加1
    /// </summary>
    public int playId { get; private set; }

    /// <summary>
    /// 当前帧（每秒60帧）
    /// </summary>
    public int playFrame
    {
        // Rounds seconds at 60 frames per second; 0.5 s gives frame 30.
        get { return Mathf.RoundToInt(playTimer * 60f); }
    }

    /// <summary>
    /// 当前片段中标记所在的帧，没有时为-1
    /// </summary>
    public int GetTagTime(string tag)
    {
        float time;
        // clip is null until the first StartClip, so this needs a clip to have been played.
        if (clip.TryGetTag(tag, out time))
        {
            return Mathf.RoundToInt(time * 60f);
        }
        return -1;
    }

    public bool HasClip(string name)
    {
        return clips.ContainsKey(name);
    }

    /// <summary>
    /// 从startFrame帧开始播放
    /// </summary>
    public void Play(string name, int startFrame = 0)
    {
        // Frames become seconds at 60 per second; StartClip then clamps the time into the clip
        // length.
        StartClip(name, startFrame / 60f);
    }

    /// <summary>
    /// 从标记处开始播放
    /// </summary>
    public void PlayWithTag(string name, string tag)
    {
        float time;
        // A missing tag leaves time 0, so playback starts at the beginning.
        GetClip(name).TryGetTag(tag, out time);
        StartClip(name, time);
    }

    public void PlayDefault()
    {
        StartClip(defaultName, 0);
    }

    /// <summary>
    /// 设置默认片段，正在播放旧默认片段时换成新的
    /// </summary>
    public void SetDefault(string name)
    {
        // Checked before defaultName changes, to know whether the old default is what is playing.
        bool playing = preAniName == defaultName;
        defaultName = name;
        if (playing && preAniName != name)
        {
            // actionCancel is saved around PlayDefault and restored, so swapping the idle clip
            // leaves that flag as it was.
            bool cancel = chara.actionCancel;
            PlayDefault();
            chara.actionCancel = cancel;
        }
    }

    /// <summary>
    /// 在当前片段的标记（事件名）处触发事件；无名或片段中没有的标记在片段结束时触发
    /// </summary>
    public void AddEvent(EventInfo eventInfo)
    {
        PendingEvent pending = new PendingEvent();
        pending.eventInfo = eventInfo;
        // Binds to the clip current at this call; StartClip clears the list, so events must be
        // added after Play.
        if (!clip.TryGetTag(eventInfo.name, out pending.time))
        {
            pending.atEnd = true;
        }
        events.Add(pending);
    }

    public void ClearAllEvent()
    {
        events.Clear();
    }

    /// <summary>
    /// 执行动画指令："fAdd x y z damp" 添加朝向上的力，"speedRate v" 设置速度比例
    /// </summary>
    public void Code(string code)
    {
        // fAdd expects four numbers after the keyword and speedRate one; any other command is
        // ignored.
        string[] parts = code.Split(' ');
        switch (parts[0])
        {
            case "fAdd":
                // x is multiplied by faceRate so the force follows the side the character faces.
                Vector3 force = new Vector3(Parse(parts[1]) * chara.faceRate, Parse(parts[2]), Parse(parts[3]));
                chara.CreateNewF(force, Parse(parts[4]), true);
                break;
            case "speedRate":
                speedRate = Parse(parts[1]);
                break;
        }
    }

    /// <summary>
    /// 动画停顿（打击停顿）
    /// </summary>
    public void Sleep(float time)
    {
        // Overlapping pauses do not add up; the longer one wins, e.g. 0.1 then 0.05 keeps 0.1.
        sleepTimer = Mathf.Max(sleepTimer, time);
    }

    /// <summary>
    /// 从fromTag播放到toTag后在两者之间循环，rate为播放速度
    /// </summary>
    public void PlayCircle(string name, string fromTag, string toTag, float rate)
    {
        StartRange(name, fromTag, toTag, PlayMode.Circle, null);
        // Set after StartRange because StartClip resets speed to 1.
        speed = rate;
    }

    public bool IsCircle(string name, string fromTag, string toTag)
    {
        return mode == PlayMode.Circle && preAniName == name && rangeFromTag == fromTag && rangeToTag == toTag;
    }

    /// <summary>
    /// 从fromTag播放到toTag后停住，到达时触发onReach
    /// </summary>
    public void PlayHold(string name, string fromTag, string toTag, EventInfo onReach)
    {
        StartRange(name, fromTag, toTag, PlayMode.Hold, onReach);
    }

    /// <summary>
    /// 正在从fromTag播放到toTag（尚未到达）
    /// </summary>
    public bool IsHolding(string name, string fromTag, string toTag)
    {
        return mode == PlayMode.Hold && !rangeDone && preAniName == name && rangeFromTag == fromTag && rangeToTag == toTag;
    }

    /// <summary>
    /// 从fromTag播放，到sleepTag时速度置0并触发onReach
    /// </summary>
    public void PlaySleep(string name, string fromTag, string sleepTag, EventInfo onReach)
    {
        StartRange(name, fromTag, sleepTag, PlayMode.Sleep, onReach);
    }

    /// <summary>
    /// 当前时间在两个标记之间（同一标记时为停在该标记）
    /// </summary>
    public bool InRange(string fromTag, string toTag)
    {
        float from, to;
        if (!clip.TryGetTag(fromTag, out from) || !clip.TryGetTag(toTag, out to))
        {
            return false;
        }
        // A zero-width range counts only while playTimer sits within 0.001 s of that tag.
        if (to <= from)
        {
            return Mathf.Abs(playTimer - from) < 0.001f;
        }
        return playTimer >= from && playTimer < to;
    }

    /// <summary>
    /// 当前时间已到达标记
    /// </summary>
    public bool ReachedTag(string tag)
    {
        float time;
        return clip.TryGetTag(tag, out time) && playTimer >= time;
    }

    /// <summary>
    /// 落地：结束空中循环，恢复被停住的动画
    /// </summary>
    public void Land()
    {
        // Only Circle is released; Hold and Sleep keep their mode, and the speed 0 left by Sleep
        // resumes at 1.
        if (mode == PlayMode.Circle)
        {
            mode = PlayMode.Normal;
        }
        if (speed == 0)
        {
            speed = 1;
        }
    }

    public void Update(float dt)
    {
        // Cleared before invoking, so the callback can set a new start event without it being lost
        // or rerun.
        if (startEndEvent != null)
        {
            EventInfo startEvent = startEndEvent;
            startEndEvent = null;
            startEvent.Invoke();
        }
        // While paused the clip does not advance, and this frame's whole dt goes to the pause even
        // if it overshoots.
        if (sleepTimer > 0)
        {
            sleepTimer -= dt;
            return;
        }
        // A zero step, from speed or speedRate 0, freezes the clip without firing anything.
        float step = dt * speed * speedRate;
        if (step > 0)
        {
            Forward(step);
        }
        else if (step < 0)
        {
            Backward(-step);
        }
    }

    private void Forward(float step)
    {
        // Captured so a callback that starts another clip is detected and the rest of this step is
        // dropped.
        int id = playId;
        float prev = playTimer;
        float now = prev + step;
        // Range modes stop at rangeTo even when the clip continues beyond it.
        if (mode != PlayMode.Normal && now >= rangeTo)
        {
            playTimer = rangeTo;
            if (!FireRange(prev, rangeTo, id))
            {
                return;
            }
            if (mode == PlayMode.Circle)
            {
                // Wraps the overflow into the range: from 0.2, to 0.5, now 0.6 gives 0.2 +
                // Repeat(0.1, 0.3) = 0.3, and tags in [0.2, 0.3] fire again; a zero-width range
                // parks at rangeFrom.
                playTimer = rangeTo > rangeFrom ? rangeFrom + Mathf.Repeat(now - rangeTo, rangeTo - rangeFrom) : rangeFrom;
                FireRange(rangeFrom, playTimer, id);
            }
            else if (mode == PlayMode.Hold)
            {
                // rangeDone makes onReach fire once; later steps keep clamping playTimer to
                // rangeTo.
                if (!rangeDone)
                {
                    rangeDone = true;
                    rangeEvent?.Invoke();
                }
            }
            else
            {
                // Sleep leaves range mode with speed 0, so the clip freezes at the tag until speed
                // changes, for example through Land.
                mode = PlayMode.Normal;
                speed = 0;
                EventInfo reach = rangeEvent;
                rangeEvent = null;
                reach?.Invoke();
            }
            return;
        }
        if (now >= clip.length)
        {
            playTimer = clip.length;
            if (!FireRange(prev, clip.length, id))
            {
                return;
            }
            if (clip.loop)
            {
                // Example: 1.0 s loop, now 1.3 gives 0.3, and tags in [0, 0.3] fire for the new
                // lap; a step longer than a whole extra lap skips it without firing.
                playTimer = Mathf.Repeat(now - clip.length, clip.length);
                FireRange(0, playTimer, id);
                return;
            }
            EndClip(id);
            return;
        }
        playTimer = now;
        FireRange(prev, now, id);
    }

    //倒放（只有单次片段倒放）
    private void Backward(float step)
    {
        int id = playId;
        float prev = playTimer;
        float now = prev - step;
        // Reaching 0 backward ends the clip like a forward finish; loops are not wrapped backward.
        if (now <= 0)
        {
            playTimer = 0;
            if (FireRange(0, prev, id))
            {
                EndClip(id);
            }
            return;
        }
        playTimer = now;
        FireRange(now, prev, id);
    }

    //片段结束：触发未在片段中的标记事件，然后回到默认片段（角色要求时停住）
    private void EndClip(int id)
    {
        // ToList snapshots the matches because Fire removes entries from events.
        foreach (PendingEvent pending in events.Where(e => e.atEnd).ToList())
        {
            if (!Fire(pending, id))
            {
                return;
            }
        }
        chara.actionCancel = true;
        if (chara.HoldAtAniEnd())
        {
            // A held clip stays on its last frame: the end when playing forward, 0 when reversed.
            playTimer = speed * speedRate >= 0 ? clip.length : 0;
            return;
        }
        PlayDefault();
        // actionIndex is reset only when falling back to the default clip, not when holding.
        chara.actionIndex = 0;
    }

    //触发[from, to]内的标记事件，片段被换掉时返回false
    private bool FireRange(float from, float to, int id)
    {
        // Passing a cancel or end tag marks the action cancellable; here end counts only if the
        // clip defines it, since Crossed reads tags directly.
        if (Crossed("cancel", from, to) || Crossed("end", from, to))
        {
            chara.actionCancel = true;
        }
        // Both ends are inclusive, so a boundary event can fall in two adjacent ranges; Fire
        // removes it the first time, so it runs once.
        List<PendingEvent> due = events.Where(e => !e.atEnd && e.time >= from && e.time <= to)
            .OrderBy(e => e.time).ToList();
        foreach (PendingEvent pending in due)
        {
            if (!Fire(pending, id))
            {
                return false;
            }
        }
        return playId == id;
    }

    private bool Crossed(string tag, float from, float to)
    {
        float time;
        return clip.tags.TryGetValue(tag, out time) && time >= from && time <= to;
    }

    //已被清掉的事件不再触发；片段被换掉时返回false
    private bool Fire(PendingEvent pending, int id)
    {
        // Remove fails for events already fired or cleared by an earlier callback through
        // ClearAllEvent or StartClip, so those are skipped.
        if (events.Remove(pending))
        {
            pending.eventInfo.Invoke();
        }
        return playId == id;
    }

    private void StartRange(string name, string fromTag, string toTag, PlayMode playMode, EventInfo onReach)
    {
        Clip target = GetClip(name);
        float from, to;
        target.TryGetTag(fromTag, out from);
        // A missing toTag plays to the clip end; a missing fromTag starts at 0.
        if (!target.TryGetTag(toTag, out to))
        {
            to = target.length;
        }
        StartClip(name, from);
        mode = playMode;
        rangeFromTag = fromTag;
        rangeToTag = toTag;
        rangeFrom = from;
        // Max keeps rangeTo at or above rangeFrom; a toTag before fromTag gives a zero-width
        // range.
        rangeTo = Mathf.Max(from, to);
        rangeEvent = onReach;
        rangeDone = false;
    }

    private void StartClip(string name, float time)
    {
        Clip target = GetClip(name);
        // The new id makes every in-flight step of the previous clip stop at its next check.
        playId++;
        events.Clear();
        clip = target;
        preAniName = name;
        // Example: frame 120 (2 s) on a 1.5 s clip starts at 1.5.
        playTimer = Mathf.Clamp(time, 0, target.length);
        speed = 1;
        speedRate = 1;
        mode = PlayMode.Normal;
        rangeEvent = null;
        rangeDone = false;
        chara.AniStarted(name == defaultName);
    }

    //模型没有的片段按0.5秒的单次片段播放
    private Clip GetClip(string name)
    {
        Clip target;
        if (clips.TryGetValue(name, out target))
        {
            return target;
        }
        if (warnedSet.Add(modelName + "/" + name))
        {
            Debug.LogWarning("AniPlayer: model " + modelName + " has no clip " + name);
        }
        // The placeholder is not cached, so each request builds a new 0.5 s once clip without
        // tags.
        target = new Clip();
        target.name = name;
        target.length = 0.5f;
        return target;
    }

    //读取模型的全部片段（缓存）
    private static Dictionary<string, Clip> LoadModel(string modelName)
    {
        Dictionary<string, Clip> dic;
        if (modelDic.TryGetValue(modelName, out dic))
        {
            return dic;
        }
        dic = new Dictionary<string, Clip>();
        // The model text must exist under Resources/Ani; a null asset has no text to read.
        foreach (string rawLine in Resources.Load<TextAsset>("Ani/" + modelName).text.Split('\n'))
        {
            string line = rawLine.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            Clip clip = ParseClip(line);
            // A repeated clip name overwrites the earlier line.
            dic[clip.name] = clip;
        }
        modelDic[modelName] = dic;
        return dic;
    }

    private static Clip ParseClip(string line)
    {
        // Runs of spaces or tabs separate tokens: name, length, loop flag, then tags.
        string[] parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        Clip clip = new Clip();
        clip.name = parts[0];
        clip.length = Parse(parts[1]);
        // Any value other than "loop" makes a one-shot clip.
        clip.loop = parts[2] == "loop";
        for (int i = 3; i < parts.Length; i++)
        {
            int split = parts[i].IndexOf('=');
            // Each tag token is name=seconds, split at its first '='.
            clip.tags[parts[i].Substring(0, split)] = Parse(parts[i].Substring(split + 1));
        }
        return clip;
    }

    private static float Parse(string value)
    {
        // Invariant culture makes decimal points parse the same in every locale.
        return float.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
    }
}
