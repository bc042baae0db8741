
/*
 * Makes a flying, bleeding variant of Bat with its own stats.
 */
namespace S.AI
{
    public class RedBat : Bat
    {
        protected override void InfoInit()
        {
            chara.info.fly = true;

            chara.info.baseMovSpeed = 1.8f;//基础移动速度

            chara.info.converselyTime = 1;//硬直时间

            chara.info.atk = 7;//攻击
            chara.info.def = 0;//防御
            nomalHeight = 2;
            lastAimDistance = 1.65f;

            chara.info.hp = chara.info.maxHp = 35;//生命

            chara.info.gold = 5;

            baseMoveType = BaseMoveType.F2BRAN;
        }
        protected override void ActionInit()
        {
            // The base call must come first, because it fills actInfoDic with the 攻击1 entry that
            // the next line adjusts.
            base.ActionInit();

            actInfoDic["攻击1"].minDistance = 1.2f;
        }
        protected override void OnAtkEvent(EventInfo eventInfo)
        {
            // Each hit puts a Bleedy buff on the character in parameter 1.
            BuffCtl.Create(eventInfo.GetParams<CharaCtl>(1), "Bleedy", 1, 5);
        }
    }
}
