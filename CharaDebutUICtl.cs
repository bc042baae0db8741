/*
 * Shows a character's localized name on a UI banner, counts real time each frame, and after two
 * seconds invokes the completion event and destroys the banner.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 角色登场横幅：显示角色名约2秒（真实时间），然后onDone并销毁
/// </summary>
public class CharaDebutUICtl : MonoBehaviour
{
    public Text nameLabel;
    /// <summary>
    /// 横幅显示的真实秒数
    /// </summary>
    const float showTime = 2;

    EventInfo onDone;
    float timer;

    public static CharaDebutUICtl Create(CharaCtl chara, EventInfo onDone)
    {
        CharaDebutUICtl debutCtl = Game.Instantiate<CharaDebutUICtl>(Game.UIObj("CharaDebutUICtl"));
        debutCtl.nameLabel.text = GameManager.languagePack.charaInfo.Get(chara.info.name);
        debutCtl.onDone = onDone;
        return debutCtl;
    }

    void Update()
    {
        // Accumulates Game.RealDeltaTime rather than world time, which keeps this count apart from
        // the world clock.
        timer += Game.RealDeltaTime();
        if (timer >= showTime)
        {
            // Create stores onDone without a check, so it must be set by the time the two seconds
            // pass.
            onDone.Invoke();
            Destroy(gameObject);
        }
    }
}
