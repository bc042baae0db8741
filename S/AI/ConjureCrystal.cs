/*
 * Runs a stationary summoning unit. OnStart reads its cooldown, summoned character name, summon
 * cap, max HP and per-cast batch size from start tags. Each OnUpdate prunes the list of live
 * summons and drains HP; under AI control it can also start a Conjure animation. That animation's
 * "conjure" event creates units into the same list, and its "end" event calls Use on the cooldown
 * timer. The list reaches the event by reference, so units added there count against the cap at
 * the next check.
 */
using System.Collections.Generic;
using UnityEngine;

namespace S.AI
{
    public class ConjureCrystal : AIMain
    {
        private CDTimer atkTimer = new CDTimer(1f);
        string conjureChara = "";
        List<CharaCtl> charaList = new List<CharaCtl>();
        int conjureCountForOnce = 1;
        /// <summary>
        /// Summon cap. Without a Count tag it stays 0, so charaList.Count &lt; conjureCount is
        /// never true and no cast starts.
        /// </summary>
        int conjureCount = 0;
        protected override void OnStart()
        {
            base.OnStart();
            string value = GetStartTagValue("Time");
            if(value != "")
            {
                // TryParse writes 0 when parsing fails, so a malformed tag value replaces the
                // default with 0 rather than keeping it.
                float.TryParse(value, out atkTimer.cdTime);
            }
            conjureChara = GetStartTagValue("Chara");
            value = GetStartTagValue("Count");
            if(value != "")
                int.TryParse(value, out conjureCount);
            int maxhp = 100;
            value = GetStartTagValue("MaxHp");
            if (value != "")
                int.TryParse(value, out maxhp);
            chara.info.hp = chara.info.maxHp = maxhp;
            value = GetStartTagValue("Once");
            if (value != "")
                int.TryParse(value, out conjureCountForOnce);
            atkTimer.timer = atkTimer.cdTime;
            chara.info.gold = 10;
        }
        protected override void OnDeathEvent(EventInfo eventInfo)
        {
            Game.PlaySound("CrystalBreak", "wav", chara.transform.position, 0.6f, 1.0f);
        }
        protected override void OnUpdate()
        {
            chara.specialStatus = CharaCtl.SpecialStatus.SuperArmor;
            chara.transform.rotation = Quaternion.identity;
            for (int i = 0; i < charaList.Count; i++)
            {
                // Drops summons that were destroyed, died or changed team. The i-- makes the loop
                // re-read the slot that RemoveAt shifted the next element into.
                if (charaList[i] == null || !charaList[i].isLiving || charaList[i].info.team != chara.info.team)
                {
                    charaList.RemoveAt(i);
                    i--;
                }
            }
            // Loses 1% of maxHp per second whether or not it is hit: with maxHp 100 that is 1 HP a
            // second, so a full bar empties in 100 seconds.
            chara.info.hp -= chara.info.maxHp * Time.deltaTime * 1 / 100.0f;
            base.OnUpdate();
            if (chara.inControlState || chara.lockAniPlay)
                return;
            if (aiControl)
            {
                atkTimer.Renew();
                if (atkTimer.canUse && chara.CheckAniName("Idle") && charaList.Count < conjureCount)
                {
                    chara.aniPlayer.Play(chara.ModAniName("Conjure"));
                    chara.aniPlayer.AddEvent(new EventInfo(delegate (EventInfo e)
                    {
                        int count = e.GetParams<int>(0);
                        int once = e.GetParams<int>(1);
                        List<CharaCtl> summon = e.GetParams<List<CharaCtl>>(2);
                        for (int i = 0; i < once; i++)
                        {
                            // The cap is rechecked before every spawn: with Count 3, Once 2 and
                            // two living summons, the first pass adds one unit and the second pass
                            // is skipped.
                            if (summon.Count < count)
                            {
                                CharaCtl c = (chara.info.team == 1?BattlePanelCtl.lastBattlePanel.team1: BattlePanelCtl.lastBattlePanel.team2)
                                    .CreateChara(chara.indicatorTrs.position, conjureChara, true);
                                c.isSummonedUnit = true;
                                c.ai.aiLevel = chara.ai.aiLevel;
                                summon.Add(c);
                            }
                        }
                    }, "conjure", conjureCount, conjureCountForOnce, charaList));
                    chara.aniPlayer.AddEvent(new EventInfo(delegate (EventInfo e)
                    {
                        atkTimer.Use();
                    }, "end"));
                }
            }
        }
    }
}
