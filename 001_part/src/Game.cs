using System.IO;
using UnityEngine;

/// <summary>
/// 游戏通用入口：UI预制体、图片、时间、存档、声音
/// </summary>
public static class Game
{
    /// <summary>The game world's time scale (charas, effects, AI timers); the menu sets it to 0.</summary>
    public static float worldTimeScale = 1;

    /// <summary>The folder of the save stores (PSM); tests point it elsewhere.</summary>
    public static string saveFolder = Path.Combine(Application.persistentDataPath, "Save");

    static AudioSource bgmSource;
    static float bgmFadeTime;

    /// <summary>Instantiates a UI prefab under GameManager.uiRoot and returns its T.</summary>
    public static T Instantiate<T>(GameObject prefab) where T : Component
    {
        GameObject obj = Object.Instantiate<GameObject>(prefab);
        obj.transform.SetParent(GameManager.uiRoot, false);
        return obj.GetComponent<T>();
    }

    /// <summary>The UI prefab Resources/UI/name.</summary>
    public static GameObject UIObj(string prefabName)
    {
        return Resources.Load<GameObject>("UI/" + prefabName);
    }

    public static Sprite Spt(string path)
    {
        return Resources.Load<Sprite>(path);
    }

    /// <summary>Unscaled frame time (UI, menus); with world, the game world's frame time.</summary>
    public static float RealDeltaTime(bool world = false)
    {
        return world ? WorldDeltaTime() : Time.unscaledDeltaTime;
    }

    public static float RealFixedDeltaTime()
    {
        return Time.fixedDeltaTime;
    }

    /// <summary>The game world's frame time: Time.deltaTime slowed by worldTimeScale.</summary>
    public static float WorldDeltaTime()
    {
        return Time.deltaTime * worldTimeScale;
    }

    /// <summary>The persistent store of that name, as its file in saveFolder holds it now.</summary>
    public static SaveStore PSM(string store)
    {
        return new SaveStore(store);
    }

    /// <summary>Plays Resources/Sound/name once at pos; the sound object lives as long as the clip.</summary>
    /// <param name="ext">the file's extension (Resources finds the clip by name)</param>
    public static void PlaySound(string name, string ext, Vector3 pos, float volume, float pitch)
    {
        GameObject obj = new GameObject("Sound/" + name);
        obj.transform.position = pos;
        AudioSource source = obj.AddComponent<AudioSource>();
        source.clip = Resources.Load<AudioClip>("Sound/" + name);
        source.volume = volume;
        source.pitch = pitch;
        source.Play();
        Object.Destroy(obj, source.clip.length / pitch);
    }

    /// <summary>Plays a sound without a place (heard where the camera is).</summary>
    public static void PlaySound(string name, string ext, float volume)
    {
        PlaySound(name, ext, GameManager.instance.cameraLockCtl.transform.position, volume, 1);
    }

    /// <summary>
    /// Swaps the music: the one BGM source plays Resources/Sound/name, fading in over fadeTime seconds
    /// (real time). The clip already playing goes on unless replay.
    /// </summary>
    public static void SwapBGM(string name, string ext, int fadeTime, bool replay)
    {
        if (bgmSource == null)
        {
            GameObject obj = new GameObject("BGM");
            bgmSource = obj.AddComponent<AudioSource>();
            obj.AddComponent<MonoEvent>().updateEvent = new EventInfo(e =>
            {
                bgmSource.volume = Mathf.MoveTowards(bgmSource.volume, 1, Time.unscaledDeltaTime / bgmFadeTime);
            });
        }
        AudioClip clip = Resources.Load<AudioClip>("Sound/" + name);
        if (bgmSource.clip == clip && bgmSource.isPlaying && !replay) return;
        bgmFadeTime = fadeTime;
        bgmSource.clip = clip;
        bgmSource.volume = 0;
        bgmSource.Play();
    }
}
