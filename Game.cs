/*
 * Static services shared by the game: loading UI prefabs, sprites and sounds from Resources, two
 * clocks, save stores and audio. World time is Time.deltaTime scaled by worldTimeScale, so a scale
 * of 0 freezes everything timed with WorldDeltaTime while menus on unscaled time keep running.
 * SwapBGM lazily creates a single BGM source whose per-frame update event fades its volume towards
 * 1 at the speed set by the latest call.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// 游戏通用入口：UI预制体、图片、时间、存档、声音
/// </summary>
public static class Game
{
    /// <summary>
    /// 游戏世界的时间缩放（角色、特效、AI计时）；菜单设为0
    /// </summary>
    public static float worldTimeScale = 1;

    /// <summary>
    /// 存档（PSM）的文件夹；测试时指向别处
    /// </summary>
    public static string saveFolder = Path.Combine(Application.persistentDataPath, "Save");

    static AudioSource bgmSource;
    /// <summary>
    /// Seconds for a fade from silence to full volume; the BGM update event reads it every frame.
    /// </summary>
    static float bgmFadeTime;

    /// <summary>
    /// 在GameManager.uiRoot下实例化UI预制体，返回其T
    /// </summary>
    public static T Instantiate<T>(GameObject prefab) where T : Component
    {
        GameObject obj = Object.Instantiate<GameObject>(prefab);
        obj.transform.SetParent(GameManager.uiRoot, false);
        return obj.GetComponent<T>();
    }

    /// <summary>
    /// UI预制体Resources/UI/name
    /// </summary>
    public static GameObject UIObj(string prefabName)
    {
        return Resources.Load<GameObject>("UI/" + prefabName);
    }

    public static Sprite Spt(string path)
    {
        return Resources.Load<Sprite>(path);
    }

    /// <summary>
    /// 不受缩放的帧时间（UI、菜单）；world时为世界帧时间
    /// </summary>
    public static float RealDeltaTime(bool world = false)
    {
        return world ? WorldDeltaTime() : Time.unscaledDeltaTime;
    }

    public static float RealFixedDeltaTime()
    {
        return Time.fixedDeltaTime;
    }

    /// <summary>
    /// 游戏世界的帧时间：Time.deltaTime按worldTimeScale减慢
    /// </summary>
    public static float WorldDeltaTime()
    {
        return Time.deltaTime * worldTimeScale;
    }

    /// <summary>
    /// 名为store的持久化存储，取saveFolder中其文件此刻的内容
    /// </summary>
    public static SaveStore PSM(string store)
    {
        return new SaveStore(store);
    }

    /// <summary>
    /// 在pos处播放一次Resources/Sound/name；声音对象存活至音频播完
    /// </summary>
    /// <param name="ext">文件扩展名（Resources按名称找音频）</param>
    public static void PlaySound(string name, string ext, Vector3 pos, float volume, float pitch)
    {
        GameObject obj = new GameObject("Sound/" + name);
        obj.transform.position = pos;
        AudioSource source = obj.AddComponent<AudioSource>();
        source.clip = Resources.Load<AudioClip>("Sound/" + name);
        source.volume = volume;
        source.pitch = pitch;
        source.Play();
        // Lifetime is clip length over pitch because a higher pitch plays faster: a 2 s clip at
        // pitch 2 is removed after 1 s.
        Object.Destroy(obj, source.clip.length / pitch);
    }

    /// <summary>
    /// 播放无位置的声音（在镜头处听到）
    /// </summary>
    public static void PlaySound(string name, string ext, float volume)
    {
        PlaySound(name, ext, GameManager.instance.cameraLockCtl.transform.position, volume, 1);
    }

    /// <summary>
    /// 换背景音乐：唯一的BGM音源播放Resources/Sound/name，fadeTime秒（真实时间）内淡入；
    /// 该音频已在播放时继续，除非replay
    /// </summary>
    public static void SwapBGM(string name, string ext, int fadeTime, bool replay)
    {
        if (bgmSource == null)
        {
            GameObject obj = new GameObject("BGM");
            bgmSource = obj.AddComponent<AudioSource>();
            obj.AddComponent<MonoEvent>().updateEvent = new EventInfo(e =>
            {
                // With fadeTime 2 the volume rises 0.5 per real second and reaches 1 after 2 s,
                // even while Time.timeScale is 0.
                bgmSource.volume = Mathf.MoveTowards(bgmSource.volume, 1, Time.unscaledDeltaTime / bgmFadeTime);
            });
        }
        AudioClip clip = Resources.Load<AudioClip>("Sound/" + name);
        // The same clip already playing keeps running at its current volume unless replay is set.
        if (bgmSource.clip == clip && bgmSource.isPlaying && !replay) return;
        bgmFadeTime = fadeTime;
        bgmSource.clip = clip;
        // Starting from silence lets the update event fade the new clip in.
        bgmSource.volume = 0;
        bgmSource.Play();
    }
}
