/*
 * One row of the key configuration list: it shows a translated action name and its current key,
 * and lets the player pick a new key through KeyChosePanelCtl.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Reflection;

public class KeyBtnCfgCtl : MonoBehaviour
{
    public Text keyCodeLabel { get; set; }
    public Text keyNameLabel { get; set; }
    public KeyCode keyCode { get; set; }
    public RectTransform rectTrans { get; set; }
    public string keyName { get; set; }

    public void Awake()
    {
        keyCodeLabel = transform.Find("code").GetComponent<Text>();
        keyNameLabel = transform.Find("name").GetComponent<Text>();
        rectTrans = GetComponent<RectTransform>();
    }

    public void KeyChose()
    {
        KeyChosePanelCtl.Create(new EventInfo(e => 
        {
            // Reads the chosen key from the event's first parameter and updates both keyCode and
            // its label. The saved lists change only when KeyConfigPanelCtl.Ok copies the rows.
            keyCode = e.GetInvokeParams<KeyCode>(0);
            keyCodeLabel.text = keyCode.ToString();
        }));
    }

    public static KeyBtnCfgCtl Create()
    {
        return Game.Instantiate<KeyBtnCfgCtl>(Game.UIObj("KeyBtnCfg"));
    }

    public static KeyBtnCfgCtl Create(KeyConfigPanelCtl.KeyInfo keyInfo)
    {
        KeyBtnCfgCtl keyBtnCfg = Game.Instantiate<KeyBtnCfgCtl>(Game.UIObj("KeyBtnCfg"));
        // keyName stays untranslated because it is the identifier written back into KeyInfo; only
        // the label is localised.
        keyBtnCfg.keyNameLabel.text = GameManager.languagePack.keyInfo.kvInfoDic[keyInfo.keyName].value;
        keyBtnCfg.keyCode = (KeyCode)keyInfo.keyCode;
        keyBtnCfg.keyName = keyInfo.keyName;
        keyBtnCfg.keyCodeLabel.text = keyBtnCfg.keyCode.ToString();
        return keyBtnCfg;
    }
}
