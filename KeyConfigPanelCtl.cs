/*
 * Edits and stores keyboard bindings. LoadKeyConfigList fills static Player1 and Player2 lists of
 * name/key pairs from the Game persistent store, or from built-in defaults when nothing is stored.
 * The panel builds one KeyBtnCfgCtl row per Player1 entry. Ok copies the rows back into
 * Player1keyList in row order, stores the list, asks GameManager to apply it and closes. Default
 * puts the defaults into Player1keyList in memory and rebuilds the rows; those defaults are stored
 * only if Ok follows.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class KeyConfigPanelCtl : PanelCtl
{
    public Text okBtnLabel;
    public Text cancelBtnLabel;
    public Text defaultBtnLabel;

    public RectTransform btnRoot;

    List<KeyBtnCfgCtl> keyCfgCtlList = new List<KeyBtnCfgCtl>();

    /// <summary>
    /// keyCode is held as an int, and the KeyCode constructor casts to it, so stored lists hold
    /// plain integers; KeyBtnCfgCtl casts them back.
    /// </summary>
    public struct KeyInfo
    {
        public string keyName;
        public int keyCode;

        public KeyInfo(string keyName, int keyCode)
        {
            this.keyName = keyName;
            this.keyCode = keyCode;
        }

        public KeyInfo(string keyName, KeyCode keyCode)
        {
            this.keyName = keyName;
            this.keyCode = (int)keyCode;
        }
    }

    /// <summary>
    /// Shared by every panel instance and replaced wholesale when a stored list is read.
    /// </summary>
    public static List<KeyInfo> Player1keyList = new List<KeyInfo> { };
    public static List<KeyInfo> Player2keyList = new List<KeyInfo> { };

    /// <summary>
    /// Clears keyList and appends one entry per row, keeping row order, so rows changed through
    /// KeyChose carry their new code.
    /// </summary>
    public void CopyKeyBtnCfgListToInfoList(List<KeyBtnCfgCtl> btnList, ref List<KeyInfo> keyList)
    {
        keyList.Clear();
        foreach(KeyBtnCfgCtl keyBtnCfgCtl in btnList)
        {
            keyList.Add(new KeyInfo(keyBtnCfgCtl.keyName, keyBtnCfgCtl.keyCode));
        }
    }

    public static void LoadKeyConfigList(bool defaultState = false, bool player1 = true)
    {
        // Only the normal load fills the name-to-KeyEnum table. Dictionary.Add throws on a name
        // already present, so this branch expects the table to be empty.
        if(!defaultState)
        {
            //加载KeySetting.nameEnumDic
            KeySetting.nameEnumDic.Add("Up", KeyEnum.Up);
            KeySetting.nameEnumDic.Add("Down", KeyEnum.Down);
            KeySetting.nameEnumDic.Add("Left", KeyEnum.Left);
            KeySetting.nameEnumDic.Add("Right", KeyEnum.Right);
            KeySetting.nameEnumDic.Add("Shield", KeyEnum.Shield);
            KeySetting.nameEnumDic.Add("Jump", KeyEnum.Jump);
            KeySetting.nameEnumDic.Add("AttackA", KeyEnum.AttackA);
            KeySetting.nameEnumDic.Add("AttackB", KeyEnum.AttackB);
            KeySetting.nameEnumDic.Add("AttackC", KeyEnum.AttackC);
            KeySetting.nameEnumDic.Add("Use", KeyEnum.Use);
            KeySetting.nameEnumDic.Add("Backpack", KeyEnum.Backpack);
            KeySetting.nameEnumDic.Add("Menu", KeyEnum.Menu);
        }

        object readObj;

        readObj = Game.PSM("Game").Get("Player1_KeyConfig");
        // Defaults are used when nothing is stored yet, or when a Player1 reset is asked for. A
        // reset with player1 false leaves Player1 as stored.
        if(readObj == null || (defaultState && player1))
        {
            Player1keyList.Clear();
            Player1keyList.Add(new KeyInfo("Up", KeyCode.W));
            Player1keyList.Add(new KeyInfo("Down", KeyCode.S));
            Player1keyList.Add(new KeyInfo("Left", KeyCode.A));
            Player1keyList.Add(new KeyInfo("Right", KeyCode.D));
            Player1keyList.Add(new KeyInfo("Shield", KeyCode.Space));
            Player1keyList.Add(new KeyInfo("Jump", KeyCode.N));
            Player1keyList.Add(new KeyInfo("AttackA", KeyCode.J));
            Player1keyList.Add(new KeyInfo("AttackB", KeyCode.K));
            Player1keyList.Add(new KeyInfo("AttackC", KeyCode.L));
            Player1keyList.Add(new KeyInfo("Use", KeyCode.U));
            Player1keyList.Add(new KeyInfo("Backpack", KeyCode.I));
            Player1keyList.Add(new KeyInfo("Menu", KeyCode.Escape));

            // A first-time load writes the defaults to the store. A reset does not, so Default
            // changes nothing stored until Ok.
            if (!defaultState)
            {
                Game.PSM("Game").Set("Player1_KeyConfig", Player1keyList);
            }
                
        }
        else
        {
            Player1keyList = (List<KeyInfo>)readObj;
        }


        readObj = Game.PSM("Game").Get("Player2_KeyConfig");
        // With defaultState and player1 both true, as Default calls it, this test is false when a
        // list is stored, so Player2 is simply read back.
        if (readObj == null || (defaultState && !player1))
        {
            Player2keyList.Clear();
            Player2keyList.Add(new KeyInfo("Up", KeyCode.UpArrow));
            Player2keyList.Add(new KeyInfo("Down", KeyCode.DownArrow));
            Player2keyList.Add(new KeyInfo("Left", KeyCode.LeftArrow));
            Player2keyList.Add(new KeyInfo("Right", KeyCode.RightArrow));
            Player2keyList.Add(new KeyInfo("Shield", KeyCode.Keypad4));
            Player2keyList.Add(new KeyInfo("Jump", KeyCode.Keypad5));
            Player2keyList.Add(new KeyInfo("AttackA", KeyCode.Keypad1));
            Player2keyList.Add(new KeyInfo("AttackB", KeyCode.Keypad2));
            Player2keyList.Add(new KeyInfo("AttackC", KeyCode.Keypad3));
            Player2keyList.Add(new KeyInfo("Use", KeyCode.Keypad7));
            Player2keyList.Add(new KeyInfo("Backpack", KeyCode.Keypad8));

            if (!defaultState)
            {
                Game.PSM("Game").Set("Player2_KeyConfig", Player2keyList);
            }
                
        }
        else
        {
            Player2keyList = (List<KeyInfo>)readObj;
        }
    }

    public override void OnAwake()
    {
        // Button captions come from the language pack; a missing key makes the dictionary lookup
        // throw.
        okBtnLabel.text = GameManager.languagePack.uiInfo.kvInfoDic["OkBtn"].value;
        cancelBtnLabel.text = GameManager.languagePack.uiInfo.kvInfoDic["CancelBtn"].value;
        defaultBtnLabel.text = GameManager.languagePack.uiInfo.kvInfoDic["DefaultBtn"].value;
    }


    void Start()
    {
        // Rows are built from whatever Player1keyList holds when Start runs.
        ReLoadKeyBtnCfgCtlList();
    }

    void ReLoadKeyBtnCfgCtlList()
    {
        // Old rows are destroyed first so a reload after Default does not stack new rows on top of
        // them.
        foreach (KeyBtnCfgCtl keyBtnCfgCtl in keyCfgCtlList)
        {
            Destroy(keyBtnCfgCtl.gameObject);
        }
        keyCfgCtlList.Clear();
        foreach (KeyInfo keyInfo in Player1keyList)
        {
            KeyBtnCfgCtl keyBtnCfg = KeyBtnCfgCtl.Create(keyInfo);
            keyBtnCfg.transform.SetAbsParent(btnRoot);
            // Rows go down 38 units apart below a 20-unit top margin: row 0 sits at y -20, row 1
            // at -58, row 2 at -96.
            keyBtnCfg.rectTrans.anchoredPosition = new Vector2(keyBtnCfg.rectTrans.anchoredPosition.x, -20 - 38 * keyCfgCtlList.Count);
            keyCfgCtlList.Add(keyBtnCfg);
        }
        // Height is the rows plus 20 above and 20 below; 12 rows give 38 * 12 + 40 = 496.
        btnRoot.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 38 * keyCfgCtlList.Count + 20 * 2);
    }

    public static KeyConfigPanelCtl Create(PanelCtl parent = null, EventInfo returnEvent = null, EventInfo closeEvent = null)
    {
        return Create<KeyConfigPanelCtl>(parent, returnEvent, closeEvent);
    }

    public void Ok()
    {
        // Only Player1's bindings are edited here; Player2keyList is left as loaded.
        CopyKeyBtnCfgListToInfoList(keyCfgCtlList, ref Player1keyList);
        Game.PSM("Game").Set("Player1_KeyConfig", Player1keyList);
        GameManager.instance.ApplyKeyConfig();
        Return();
    }

    public void Default()
    {
        // player1 defaults to true, so only Player1 is reset.
        LoadKeyConfigList(true);
        ReLoadKeyBtnCfgCtlList();
    }
}
