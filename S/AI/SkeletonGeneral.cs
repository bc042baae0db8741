/*
 * Defines a boss AI built on Chara with a shield bar and a scattering move, 冲散. That move refills
 * the shield, summons SkeletonArchers, and knocks back and dizzies whoever it hits. OnUpdate
 * raises the shield (盾防) against a moving enemy at close range and drops it (盾防解除) when the
 * enemy's faceRate matches its own. It also queues 冲散 when the 15-second summon timer allows and
 * fewer than two summons remain. OnHitEndEvent picks a counter from the shield state and random
 * rolls that grow with aiLevel.
 */
using UnityEngine;

namespace S.AI
{
    public class SkeletonGeneral : Chara
    {
        CDTimer sumCDTimer = new CDTimer(15);
        protected override void InfoInit()
        {
            chara.info.baseAtkSpeed = 0.85f;
            chara.info.baseMovSpeed = 2.5f;
            chara.info.converselyTime = 1f;
            chara.info.atk = 5f;                   // 初始化攻击力
            chara.info.def = 0.0f;                    // 初始化防御力
            chara.info.ctlRate = 0.5f;
            chara.info.hp = chara.info.maxHp = 350f;     // 初始化血量
            // The shield bar is created as its own object and bound to the collider; OnDeathEvent
            // destroys its GameObject.
            shieldBarCtl = ValueBarCtl.Create("ShieldBar");
            shieldBarCtl.bindCtl.bind = chara.shapeCollider;
            chara.info.gold = 15;                        // 初始化金钱掉落
            chara.charaTag += " Skeleton  General";
            baseMoveType = BaseMoveType.RAN;
        }
        protected override void ActionInit()
        {
            base.ActionInit();
            // The availability check always returns false. In this class 冲散 is started through
            // ExecuteAction("冲散", true) and AddMainActionInfo.
            AddActionInfo(new ActionInfo("冲散", 0, 0, 0, 100, 180, delegate () { return false; },
            new EventInfo(delegate (EventInfo e)
            {
                chara.info.atkRate = 0.5f;
                chara.aniPlayer.Play(chara.ModAniName("Atk6"));
                shieldWasHitEventCtl = AfterImageCtl.CreateCircleEffect(chara.transform, ColorHelp.GetColor("桔黄"),ColorHelp.GetColor("鲜红"), 1f, 0.05f, 0.25f);
                chara.aniPlayer.speed = chara.info.atkSpeed;
                chara.specialStatus = CharaCtl.SpecialStatus.SuperArmor;
                chara.aniPlayer.AddEvent(new EventInfo(delegate (EventInfo _e)
                {
                    chara.specialStatus = CharaCtl.SpecialStatus.None;
                }, "end",shieldWasHit));
                CharaCtl.AtkBoxEventParamsInfo info = new CharaCtl.AtkBoxEventParamsInfo("ParSys/Light");
                info.sleepTime = 0.5f;
                info.boxTime = 0.3f;
                chara.aniPlayer.AddEvent(new EventInfo(delegate (EventInfo _e)
                {
                    Game.PlaySound("WindBreak", "wav", chara.transform.position, 0.4f, 1.0f);
                }, "snd"));
                chara.aniPlayer.AddEvent(new EventInfo(delegate (EventInfo _e)
                {
                    EffectCtl eff = EffectCtl.Create(chara.transform, chara.indicatorTrs.localPosition, "ParSys/BreakEffect");
                    GameHelp.SetAbsParent(eff.transform,chara.transform);
                    eff.BindAniSpeed(chara.aniPlayer, float.MaxValue);
                    F.RemoveAllF(chara.transform, true);
                    chara.info.shield = chara.info.maxShield;
                    if (aiControl && chara.summonlist.Count < 2)
                    {
                        // Tops the summons up to three. With one living summon the loop runs for i
                        // = 1 and 2 and adds two archers; it is entered only when fewer than two
                        // exist.
                        for (int i = chara.summonlist.Count; i < 3; i++)
                        {
                            // Each archer's offset is computed from a random angle between 0 and
                            // 360 and a distance of 3.0, then added to the general's position.
                            Vector3 pos = GameHelp.CenteringOnPositionRayToPoint(Vector3.zero,GameHelp.Random(0, 360),3.0f);
                            CharaCtl c = chara.teamManagerCtl.CreateChara(chara.transform.position + pos, "SkeletonArcher",true);
                            c.isSummonedUnit = true;
                            var eff2 = EffectCtl.Create(c.transform, Vector3.zero, "ParSys/CharaTeamSwap");
                            GameHelp.SetAbsParent(eff2.transform, c.transform);
                            eff2.transform.localScale = new Vector3(1, 2, 1) * c.shapeCollider.transform.localScale.x;
                            chara.summonlist.Add(c);
                        }
                    }
                }, "breakEffect", shieldWasHit));
                chara.aniPlayer.AddEvent(new EventInfo(delegate (EventInfo _e)
                {
                    GameHelp.SetAbsParent(EffectCtl.Create(chara.transform, chara.indicatorTrs.localPosition, "ParSys/Crit").transform,chara.transform);
                }, "critEffect", shieldWasHit));
                info.onAtkEnd = new EventInfo(delegate (EventInfo _e)
                {
                    CharaCtl c = _e.GetInvokeParams<CharaCtl>(1, true);
                    F.RemoveAllF(c.transform, true);
                    // Calls CreateNewF with the unit vector from the general to the hit character
                    // scaled by 20, then applies Dizzy to that character.
                    c.CreateNewF((-chara.transform.position + c.transform.position).normalized * 20, 0.5f);
                    BuffCtl.Create(c, "Dizzy",1,2.0f);
                });
                chara.AddAtkBoxEvent(info);
                chara.aimMove.move = false;
            })));
            sumCDTimer.timer = sumCDTimer.cdTime;
        }
        protected override void OnDeathEvent(EventInfo eventInfo)
        {
            Game.PlaySound("DeathBreak2", "wav", chara.transform.position, 0.8f, 1.0f);
            DeathBreak();
            GameObject.Destroy(shieldBarCtl.gameObject);
        }
        protected override void OnUpdate()
        {
            sumCDTimer.Renew();
            base.OnUpdate();
            if (aiControl && enemy != null)
            {
                // Raising the shield needs the enemy's deltaPosition to be at least 0.12 and the
                // enemy within 2.5. The general must also be grounded, not hit, not controlled,
                // and not in SplitGrd or ShieldBreak.
                if (!chara.inControlState && !chara.hitState && 
                    enemy.deltaPosition.magnitude >= 0.12f && enemyDistance <= 2.5f 
                    && chara.ground && !chara.CheckAniName("SplitGrd") && !chara.CheckAniName("ShieldBreak"))
                {
                    // The roll scales with frame time. At aiLevel 1 and a 0.02 frame it is (0.85 +
                    // 0.35) × 0.02 × 10 = 0.24.
                    if (chara.inBaseState || chara.actionCancel)
                        if (GameHelp.RanRate((0.85f + aiLevel * 0.35f) * Time.deltaTime * 10))
                        {
                            ExecuteAction("盾防", true);
                            // Returning skips the shield-drop and summon checks for this frame.
                            return;
                        }
                }
                if (chara.CheckAniName("Shield") && enemy.faceRate == chara.faceRate)
                {
                    ExecuteAction("盾防解除", true);
                }
                // Spends the cooldown and queues 冲散 as a main action only when fewer than two
                // summons remain and Atk6 is not already playing.
                if (!chara.CheckAniName("Atk6") && sumCDTimer.canUse && chara.summonlist.Count < 2)
                {
                    sumCDTimer.Use();
                    AddMainActionInfo("冲散");
                }
            }
        }
        protected override void OnHitEndEvent(EventInfo eventInfo)
        {
            base.OnHitEndEvent(eventInfo);
            if (aiControl && !chara.inControlState && !chara.lockAniPlay && !chara.CheckAniName("HitAir") && chara.ground)
            {
                if (!chara.CheckAniName("Shield"))
                {
                    // With the shield down, a hit that changed deltaHpRate by at least 0.05 may
                    // trigger 冲散. Both rolls here use 0.5 + aiLevel × 0.05, which is 0.6 at
                    // aiLevel 2.
                    if (deltaHpRate >= 0.05f && !chara.CheckAniName("Atk6") && GameHelp.RanRate(0.5f + aiLevel * 0.05f))
                    {
                        ExecuteAction("冲散",true);
                        return;
                    }
                    if (GameHelp.RanRate(0.5f + aiLevel * 0.05f) && chara.info.shield > 0)
                    {
                        // The shield raise waits for the "end" of the current animation instead of
                        // cutting the hit reaction short.
                        chara.aniPlayer.AddEvent(new EventInfo(delegate (EventInfo e) { ExecuteAction("盾防",true); },"end"));
                        return;
                    }
                }
                else if (chara.CheckAniName("Shield"))
                {
                    // While shielding, 盾后坠击 and then 盾破反击 are each tried with 0.25 + aiLevel ×
                    // 0.05. Each is skipped while Atk5 or ShieldBreak, respectively, is playing.
                    if (GameHelp.RanRate(0.25f + aiLevel * 0.05f) && !chara.CheckAniName("Atk5"))
                    {
                        ExecuteAction("盾后坠击",true);
                        return;
                    }
                    if (GameHelp.RanRate(0.25f + aiLevel * 0.05f) && !chara.CheckAniName("ShieldBreak"))
                    {
                        ExecuteAction("盾破反击",true);
                        return;
                    }
                }
            }
        }
    }
}
