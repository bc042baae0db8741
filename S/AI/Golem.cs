/*
 * Defines a melee AI that blocks frontal hits a limited number of times and has two superarmored
 * attacks. When the attacker is on the side the golem faces, OnHitEvent either blocks or, once
 * defCout reaches zero, plays a shield-break stagger. A block zeroes the hit's float parameter and
 * spends one of defCout; the stagger refills defCout when it ends. OnUpdate also refills defCout
 * whenever the character is in its base state. ActionInit registers the two attacks; the second
 * one lays a line of six stone hitboxes toward the enemy.
 */
using UnityEngine;

namespace S.AI
{
    public class Golem : AIMain
    {
        /// <summary>
        /// Blocks left before a break. Every accepted block roll decrements it. With 2 it goes
        /// 2→1→0 over two blocks, the third hit breaks the guard and leaves it at -1, and further
        /// hits neither block nor break until it is refilled.
        /// </summary>
        protected int defCout = 2;
        protected int maxDefCout = 2;
        /// <summary>
        /// Chance that a frontal hit taken in Idle or Move starts a block. A hit that lands while
        /// the Block animation is already playing always continues the block.
        /// </summary>
        protected float defRate = 0.5f;

        protected override void InfoInit()
        {
            chara.info.baseMovSpeed = 1.0f;
            chara.info.converselyTime = 0.5f;
            chara.info.atk = 5.0f;                    // 初始化攻击力
            chara.info.def = 5.0f;                    // 初始化防御力
            chara.info.hp = chara.info.maxHp = 85.0f;     // 初始化血量
            chara.info.gold = 5;                        // 初始化金钱掉落
            chara.info.fRate = 0.8f;
            baseMoveType = BaseMoveType.F2F;
            chara.charaTag += " Golem";

        }
        protected override void OnDeathEvent(EventInfo eventInfo)
        {
            Game.PlaySound("StoneBomb", "wav", chara.transform.position, 0.5f, 1.0f);
            DeathBreak();
        }
        protected override void OnHitEvent(EventInfo eventInfo)
        {
            Vector3 point = eventInfo.GetParams<Vector3>(0);
            CharaCtl damageChara = eventInfo.GetParams<CharaCtl>(1);
            // Index 2 is the float that the block branch below overwrites with 0.
            eventInfo.GetParams<float>(2);

            if (chara.inControlState)
                return;
            bool hitFromRight = damageChara.transform.position.x > chara.transform.position.x;
            // Goes on only when the attacker is on the faced side: faceRate 1 with the attacker to
            // the right, or -1 with it to the left. Hits from behind are never blocked.
            if ((hitFromRight && chara.faceRate == 1) || ((!hitFromRight) && chara.faceRate == -1))
            {
                bool doIt = GameHelp.RanRate(defRate) || chara.CheckAniName("Block");
                if (chara.CheckAniName("Idle") || chara.CheckAniName("Move") || chara.CheckAniName("Block"))
                {
                    if (doIt)
                    {
                        if (defCout > 0)
                        {
                            chara.aniPlayer.Play("Block",0);
                            chara.aniPlayer.speed = 1;
                            // Sets this hit's float parameter at index 2 to 0 while the Block
                            // animation and shield effect play.
                            eventInfo.SetParams(2, 0.0f);
                            EffectCtl.Create(point, "ParSys/ShieldHit");
                            Game.PlaySound("ShieldHit", "wav", chara.transform.position, 0.5f, 0.7f);
                        }
                        else if (defCout == 0)
                        {
                            chara.specialStatus = CharaCtl.SpecialStatus.SuperArmor;
                            chara.UnSamePlay("Hit");
                            chara.aimMove.move = false;
                            // At the animation's "end" event the superarmor is cleared and defCout
                            // refilled, which also undoes the -1 left by the decrement below.
                            chara.aniPlayer.AddEvent(new EventInfo(delegate (EventInfo e)
                            {
                                chara.specialStatus = CharaCtl.SpecialStatus.None;
                                defCout = maxDefCout;
                            }, "end"));
                            chara.aniPlayer.AddEvent(new EventInfo(delegate (EventInfo _e)
                            {
                                if (chara == null)
                                    return;
                                Game.PlaySound("ShieldBreak","wav",chara.transform.position,0.5f,1.0f);
                                EffectCtl.Create(chara.shapeCollider.bounds.center,"ParSys/ShieldBroken");
                                // Freezes the animation at the "sleep" event. The task queued with
                                // delay 1 restores speedRate, and both callbacks return early if
                                // the golem has been destroyed in the meantime.
                                chara.aniPlayer.speedRate = 0.0f;
                                GameManager.AddTask(1, new EventInfo(delegate (EventInfo __e)
                                {
                                    if (chara == null)
                                        return;
                                    chara.aniPlayer.speedRate = 1.0f;
                                }));
                            }, "sleep"));
                        }
                        defCout--;
                    }
                }
            }
        }
        protected override void ActionInit()
        {
            // Both attacks may start from the base state or, when actionCancel is set, straight
            // out of the Block animation, so a block can lead directly into an attack.
            AddActionInfo(new ActionInfo("攻击1", 5f, 0f, 0.5f, 2.5f, 10f, delegate ()
             { return chara.inBaseState || (chara.actionCancel && chara.CheckAniName("Block")); },
            new EventInfo(delegate (EventInfo e)
            {
                chara.info.atkRate = 1;
                chara.aniPlayer.Play(chara.ModAniName("Atk"));
                chara.aniPlayer.speed = chara.info.atkSpeed;
                chara.AddEffectEvent("effect", "ParSys/KnifeLight4", 1);
                chara.AddAtkBoxEvent("atk", "ParSys/Strike", new Vector3(3, 0, 0), 0.5f, 0.15f, false, 0.10f);
                // Superarmor for the swing; the untagged event added just after resets it to None.
                chara.specialStatus = CharaCtl.SpecialStatus.SuperArmor;
                chara.aniPlayer.AddEvent(new EventInfo(delegate (EventInfo _e)
                {
                    chara.specialStatus = CharaCtl.SpecialStatus.None;
                }));
                AfterImageCtl.CreateCircleEffect(chara.transform, Color.red, Color.yellow,
                    1f, 0.01f, 0.25f);
                chara.aniPlayer.AddEvent(new EventInfo(delegate (EventInfo _e)
                {
                    Game.PlaySound("Knife", "wav", chara.transform.position, 0.25f, chara.info.atkSpeed);
                }, "snd"));
                chara.aimMove.move = false;
            })));

            AddActionInfo(new ActionInfo("攻击2", 2f, 0f, 1.0f, 4f, 10f, delegate () 
            { return chara.inBaseState  || (chara.actionCancel && chara.CheckAniName("Block")); },
            new EventInfo(delegate (EventInfo e)
           {
               chara.info.atkRate = 1;
               chara.aniPlayer.Play(chara.ModAniName("Atk2"));
               chara.aniPlayer.speed = chara.info.atkSpeed;
               chara.AddEffectEvent("effect", "ParSys/KnifeLight4", 1);
               chara.AddAtkBoxEvent("atk", "ParSys/Strike", new Vector3(3, 3, 0), 0.5f, 0.15f, true, 0.10f);
               chara.specialStatus = CharaCtl.SpecialStatus.SuperArmor;
               var cirCtl = AfterImageCtl.CreateCircleEffect(chara.transform, Color.red, Color.yellow,
                   100,0.05f, 0.25f);
               chara.aniPlayer.AddEvent(new EventInfo(delegate (EventInfo _e) { 
               chara.specialStatus = CharaCtl.SpecialStatus.None;
                   GameObject.Destroy(cirCtl);
               }, "end"));
               chara.aniPlayer.AddEvent(new EventInfo(delegate (EventInfo _e) {
                   EffectCtl.Create(chara.indicatorTrs.position, "ParSys/AtkBreakEffectMid").OrderBind(chara.order);
                   // Six tasks are queued with delays 0, 0.25 … 1.25. Task f places a stone f
                   // units from the indicator position captured here, in the direction of the
                   // enemy's position at the moment the task runs, with y forced to 0. For
                   // example, f = 3 with the enemy straight along +x gives the indicator position
                   // plus (3,0,0), dropped to y 0.
                   for (int f = 0; f < 6; f++)
                   {
                       GameManager.AddTask(f * 0.25f, new EventInfo(delegate (EventInfo __e)
                       {
                           // Skips this stone if the enemy or the golem has been destroyed before
                           // the task runs.
                           if (enemy == null || chara == null)
                               return;
                               EffectCtl eff = EffectCtl.Create(Vector3.zero, "ParSys/Stone");
                               Game.PlaySound("StoneSmallBreak", "wav", chara.transform.position, 0.5f, 1.0f);
                               Vector3 pos = (enemy.transform.position - chara.transform.position).normalized * 1.0f * __e.GetParams<int>(0) + __e.GetParams<Vector3>(1); ;
                               pos.y = 0.0f;
                               eff.transform.position = pos;
                               CharaCtl.AtkBoxEventParamsInfo info = new CharaCtl.AtkBoxEventParamsInfo();
                               info.tag = "atk";
                               info.hitAir = true;
                               info.forceRate = 0.5f;
                               info.force = new Vector3(3, 3, 0);
                               info.effect = "ParSys/Strike";
                               info.sleepTime = 0.15f;
                               info.boxTime = 0.15f;
                               eff.AddAtkBoxEvent(info, chara);
                       }, "", f,chara.indicatorTrs.position));
                   }
                   // These two tasks slow the golem's animation to a tenth from 0.1 to 0.8 after
                   // the "stone" event, then restore it.
                   GameManager.AddTask(0.1f, new EventInfo(delegate (EventInfo __e)
                   {
                       chara.aniPlayer.speedRate = 0.1f;
                   }));
                   GameManager.AddTask(0.8f, new EventInfo(delegate (EventInfo __e)
                   {
                       chara.aniPlayer.speedRate = 1.0f;
                   }));
               }, "stone"));
               chara.aniPlayer.AddEvent(new EventInfo(delegate (EventInfo _e)
               {
                   Game.PlaySound("Knife", "wav", chara.transform.position, 0.25f, chara.info.atkSpeed);
               }, "snd"));
               chara.aimMove.move = false;
           })));
        }
        protected override void OnUpdate()
        {
            base.OnUpdate();
            if (chara.inControlState || chara.lockAniPlay)
                return;
            if (chara.inBaseState)
            {
                // Restores the full block count whenever the character is in its base state. Spent
                // blocks only add up across hits taken while it is out of that state.
                defCout = maxDefCout;
            }
        }
    }
}
