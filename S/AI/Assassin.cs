/*
 * Runs one shielded combat character, steered either by AI or by a player's controller. InfoInit
 * sets its stats and creates a hidden shield bar. ActionInit registers named actions, each with a
 * Condition and an event that plays an animation and hooks attack boxes, forces and sounds to
 * named animation markers. OnHitEvent turns frontal hits during a Shield animation into shield
 * loss and sets shieldWasHit, which gates the actions. OnUpdate regenerates the shield, fades the
 * bar, times shieldWasHit out and, for player control, maps keys to actions.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace S.AI
{
    /// <summary>
    /// Three methods share the shield state below: OnHitEvent sets it, the action Conditions read
    /// it, and OnUpdate times it out.
    /// </summary>
    public class Assassin : AIMain
    {
        /// <summary>
        /// Created in InfoInit and destroyed in OnDeathEvent or OnEnd; OnUpdate writes its rate,
        /// alpha and colours every frame.
        /// </summary>
        protected ValueBarCtl shieldBarCtl;//盾值槽实体

        /// <summary>
        /// Restarted (timer = 0) whenever the bar is shown. Once Renew makes it usable and the
        /// shield is full, OnUpdate starts fading the bar out.
        /// </summary>
        protected CDTimer shieldBarAlphaTimer = new CDTimer(2, null, true);

        /// <summary>
        /// True opens the 盾破反击 window and blocks 攻击1. It is cleared by that counter or by
        /// shieldWasHitCdTimer in OnUpdate.
        /// </summary>
        protected bool shieldWasHit = false;//盾被击中的标志
        /// <summary>
        /// Reset to 0 on every shielded hit, so repeated blocks keep extending the window.
        /// </summary>
        protected CDTimer shieldWasHitCdTimer = new CDTimer(2, null, true);//盾被击中计时器
        protected CircleEventCtl shieldWasHitEventCtl;//盾被击中尾巴

        /// <summary>
        /// 盾破恢复的时间计时器
        /// </summary>
        private CDTimer lockShieldRecoveryTimer = new CDTimer(3, null, true);//盾破恢复的时间计时器
        /// <summary>
        /// 盾破的标志
        /// </summary>
        private bool lockShieldRecovery = false;//盾破的标志

        /// <summary>
        /// 基础数值初始化
        /// </summary>
        protected override void InfoInit()
        {
            chara.info.baseAtkSpeed = 1;//基础攻击速度
            chara.info.baseMovSpeed = 4;//基础移动速度

            chara.info.converselyTime = 1;//硬直时间

            chara.info.atk = 5;//攻击
            chara.info.def = 1;//防御
            chara.info.hp = chara.info.maxHp = 80;//生命
            // The bar is bound to the character's shapeCollider, and alpha 0 keeps it hidden until
            // a block or a hit. Update is called once so the hidden state is applied at creation.
            shieldBarCtl = ValueBarCtl.Create("ShieldBar");
            shieldBarCtl.bindCtl.bind = chara.shapeCollider;
            shieldBarCtl.alpha = 0;//设置不显示
            shieldBarCtl.Update();
        }
        protected override void OnDeathEvent(EventInfo eventInfo)
        {
            Game.PlaySound("DeathBreak", "wav", chara.transform.position, 0.5f, 1.3f);
            DeathBreak();
            // Unlike OnEnd, this does not check shieldBarCtl for null before destroying it.
            Destroy(shieldBarCtl.gameObject);//摧毁盾值槽
        }
        protected override void OnEnd()
        {
            // Guards against a bar that is missing or already destroyed, for example after
            // OnDeathEvent.
            if (shieldBarCtl != null) Destroy(shieldBarCtl.gameObject);
        }
        /// <summary>
        /// 动作初始化
        /// </summary>
        protected override void ActionInit()
        {
            {
                // First combo stage. Its first number grows by 0.05 per aiLevel (aiLevel 2 gives
                // 0.6). It cannot start while shieldWasHit is set, so in that window 盾破反击 is the
                // base-state attack.
                AddActionInfo(
                     new ActionInfo("攻击1",
                     0.5f + aiLevel * 0.05f, 0, 0,
                     1, 15,

                     new Condition(() =>
                         {
                             return chara.inBaseState && !shieldWasHit;
                         }
                         ),

                     new EventInfo(new GeneralEvent((e) =>
                     {
                         // Each later combo stage raises this multiplier: 1.25, then 1.35, then
                         // 1.5.
                         chara.info.atkRate = 1;//设置攻击倍率
                         chara.aniPlayer.Play(chara.ModAniName("Atk"), 0);
                         chara.aniPlayer.speed = chara.info.atkSpeed;
                         // Two effects and two attack boxes are registered under the names
                         // effect/effect2 and atk/atk2, giving this swing two hit boxes.
                         chara.AddEffectEvent("effect", "ParSys/KnifeLight", 1);
                         chara.AddEffectEvent("effect2", "ParSys/KnifeLight", 1);
                         chara.AddAtkBoxEvent("atk", "ParSys/Light", new Vector3(2, 0, 0), 0.5f, 0.05f, false, 0.1f);
                         chara.AddAtkBoxEvent("atk2", "ParSys/Light", new Vector3(2, 0, 0), 0.5f, 0.05f, false, 0.1f);
                         chara.aniPlayer.AddEvent(new EventInfo(new GeneralEvent(_e =>
                         {
                             chara.aniPlayer.Code("fAdd 2 0 0 0.5");
                         }), "atkF"));
                         chara.aniPlayer.AddEvent(new EventInfo(new GeneralEvent(_e =>
                         {
                             Game.PlaySound("Knife", "wav", chara.transform.position, 0.25f + -0.0f, chara.info.atkSpeed);
                         }), "snd"));

                         chara.aniPlayer.AddEvent(new EventInfo(new GeneralEvent(_e =>
                         {
                             Game.PlaySound("Knife", "wav", chara.transform.position, 0.25f + -0.0f, chara.info.atkSpeed);
                         }), "snd2"));

                         // Every attack here clears aimMove.move so the character does not keep
                         // steering during the animation.
                         chara.aimMove.move = false;
                     }))));
            }

            {
                // Chains only from 攻击1: it needs the cancel window while the Atk animation is
                // playing.
                AddActionInfo(
                     new ActionInfo("攻击2",
                     0.3f + aiLevel * 0.05f, 0, 0,
                     1.2f, 15,

                     new Condition(() =>
                         {
                             return chara.actionCancel && chara.CheckAniName("Atk");
                         }
                         ),

                     new EventInfo(new GeneralEvent((e) =>
                     {
                         chara.info.atkRate = 1.25f;//设置攻击倍率
                         chara.aniPlayer.Play(chara.ModAniName("Atk2"), 0);
                         chara.aniPlayer.speed = chara.info.atkSpeed;
                         chara.AddEffectEvent("effect", "ParSys/KnifeLight", 1);
                         chara.AddEffectEvent("effect2", "ParSys/KnifeLight", 1);
                         chara.aniPlayer.AddEvent(new EventInfo(new GeneralEvent(_e =>
                         {
                             Game.PlaySound("Knife", "wav", chara.transform.position, 0.2f + -0.0f, chara.info.atkSpeed + 0.1f);
                         }), "snd"));
                         chara.aniPlayer.AddEvent(new EventInfo(new GeneralEvent(_e =>
                         {
                             Game.PlaySound("Knife", "wav", chara.transform.position, 0.2f + -0.0f, chara.info.atkSpeed - 0.1f);
                         }), "snd2"));
                         chara.AddAtkBoxEvent("atk2", "ParSys/Light", new Vector3(2, 5, 0), 0.9f, 0.2f, true, 0.2f);
                         chara.AddAtkBoxEvent("atk", "ParSys/Light", new Vector3(2, 0, 0), 0.5f, 0.1f, false, 0.1f);
                         chara.aniPlayer.AddEvent(new EventInfo(new GeneralEvent(_e =>
                         {
                             chara.aniPlayer.Code("fAdd 5 0 0 0.5");
                         }), "atkF2"));
                         chara.aimMove.move = false;
                     }))));
            }

            {
                // Chains only from 攻击2's Atk2 animation during its cancel window.
                AddActionInfo(
                     new ActionInfo("攻击3",
                     0.2f + aiLevel * 0.05f, 0, 0,
                     1.2f, 15,

                     new Condition(() =>
                         {
                             return chara.actionCancel && chara.CheckAniName("Atk2");
                         }
                         ),

                     new EventInfo(new GeneralEvent((e) =>
                         {
                             chara.info.atkRate = 1.35f;//设置攻击倍率
                             chara.aniPlayer.Play(chara.ModAniName("Atk3"), 0);
                             chara.aniPlayer.speed = chara.info.atkSpeed;

                             chara.AddEffectEvent("effect", "ParSys/KnifeLight3", 1);

                             chara.aniPlayer.AddEvent(new EventInfo(new GeneralEvent(_e =>
                             {
                                 Game.PlaySound("Knife", "wav", chara.transform.position, 0.3f + -0.0f, chara.info.atkSpeed - 0.1f);
                             }), "snd"));

                             chara.AddAtkBoxEvent("atk", "ParSys/Light", new Vector3(7, 2, 0), 0.65f, 0.3f, true, 0.25f);
                             chara.aimMove.move = false;
                         }))));
            }

            {
                // Chains from Atk3 or SplitGrd. It replays the Atk animation, so afterwards 攻击2's
                // condition (Atk plus actionCancel) can match again and the chain can loop.
                AddActionInfo(
                     new ActionInfo("攻击4",
                     0.1f + aiLevel * 0.05f, 0, 0,
                     5, 15,

                     new Condition(() =>
                     {
                         return chara.actionCancel && (chara.CheckAniName("Atk3") || chara.CheckAniName("SplitGrd"));
                     }
                     ),

                     new EventInfo(new GeneralEvent((e) =>
                     {
                         chara.info.atkRate = 1.5f;//设置攻击倍率
                         chara.aniPlayer.Play(chara.ModAniName("Atk"), 0);
                         chara.aniPlayer.speed = chara.info.atkSpeed;

                         chara.AddEffectEvent("effect", "ParSys/KnifeLight4", 1);

                         chara.AddAtkBoxEvent("atk", "ParSys/Light", new Vector3(3, 0, 0), 0.65f, 0.3f, false, 0.25f);

                         chara.aniPlayer.AddEvent(new EventInfo(new GeneralEvent(_e =>
                             {
                                 // The lunge follows the facing: faceRate 1 gives (10,0,0) and
                                 // faceRate -1 gives (-10,0,0).
                                 Vector3 atkV = new Vector3(10 * chara.faceRate, 0, 0);
                                 chara.CreateNewF(atkV, 0.6f, true, true);
                             }), "atkF"));

                         chara.aniPlayer.AddEvent(new EventInfo(new GeneralEvent(_e =>
                         {
                             Game.PlaySound("Knife", "wav", chara.transform.position, 0.2f + -0.0f, chara.info.atkSpeed);
                         }), "snd"));
                         chara.aniPlayer.AddEvent(new EventInfo(new GeneralEvent(_e =>
                         {
                             chara.aniPlayer.Code("speedRate 0.45");
                         }), "speedRate"));
                         chara.aimMove.move = false;
                     }))));
            }

            {
                // Dash slash. It can start from the base state or from the cancel window of Atk2,
                // Atk3 or Atk5. None of the key mappings in OnUpdate name this action.
                AddActionInfo(
                    new ActionInfo("突进斩",
                    0, 0, 1,
                    4, 35,

                    new Condition(() =>
                        {
                            return chara.inBaseState ||
                            ((chara.CheckAniName("Atk3") || chara.CheckAniName("Atk2") || chara.CheckAniName("Atk5")) && chara.actionCancel);//待机，移动状态
                        }
                    ),

                    new EventInfo(new GeneralEvent((e) =>
                        {
                            // Clearing fLockState also satisfies one part of 跳跃's condition.
                            chara.fLockState = false;
                            chara.info.atkRate = 1.5f;//设置攻击倍率
                            chara.aniPlayer.Play(chara.ModAniName("Dart"), 0);
                            chara.aniPlayer.speed = chara.info.atkSpeed;
                            // The Dart status lasts until the animation's end marker. OnHitEvent
                            // also sets Dart while the shield-broken animation plays.
                            chara.specialStatus = CharaCtl.SpecialStatus.Dart;

                            // shieldWasHit is passed as the value it has when the dash starts, not
                            // read again when the marker fires.
                            chara.aniPlayer.AddEvent(new EventInfo(new GeneralEvent(_e =>
                            {
                                chara.specialStatus = CharaCtl.SpecialStatus.None;
                            }), "end", shieldWasHit));

                            chara.AddEffectEvent("effect", "ParSys/KnifeLight4", 1);

                            CharaCtl.AtkBoxEventParamsInfo aAB = new CharaCtl.AtkBoxEventParamsInfo("ParSys/Light");
                            aAB.sleepTime = 0.15f;
                            aAB.boxTime = 0.15f;
                            aAB.hitAir = false;

                            chara.aniPlayer.AddEvent(new EventInfo(new GeneralEvent(_e =>
                            {
                                Game.PlaySound("Knife", "wav", chara.transform.position, 0.25f + -0.0f, chara.info.atkSpeed - 0.15f);
                            }), "snd"));

                            chara.AddAtkBoxEvent(aAB);
                            // After the box hits, the target (invoke parameter 1) loses all its
                            // forces. If it is airborne, it gets a small push along the attacker's
                            // facing (faceRate×2, 2). The attacker's own forces are then cut to
                            // 70%, so a dash force of 13 drops to 9.1 on contact.
                            aAB.onAtkEnd = new EventInfo(new GeneralEvent(_e =>
                            {
                                CharaCtl _chara = _e.GetInvokeParams<CharaCtl>(1);

                                F.RemoveAllF(_chara.transform, true);//移除全部力
                                if (!_chara.ground)
                                {
                                    _chara.CreateNewF(new Vector3(chara.faceRate * 2, 2f, 0), 0.9f, false, true);
                                }

                                foreach (var fObj in F.GetFList(chara.gameObject))
                                {
                                    fObj.f *= 0.7f;
                                }
                            }));

                            Vector3 nowF = Vector3.right * chara.faceRate;
                            nowF.y = 0;
                            chara.aniPlayer.AddEvent(new EventInfo(new GeneralEvent(_e =>
                            {
                                Vector3 f = _e.GetParams<Vector3>(0);


                                // The direction comes from the input bias, and the facing is used
                                // when there is no input. The character turns toward it before
                                // pushing 13 units along it: no input with faceRate -1 gives
                                // (-13,0,0).
                                f = chara.GetDirectionBias(true);
                                if (f == Vector3.zero)
                                {
                                    f = Vector3.right * chara.faceRate;
                                }
                                chara.FacingPosition(chara.transform.position + f);
                                chara.CreateNewF(f * 13, 0.6f, true, true);
                            }), "atkF", nowF));
                            chara.aimMove.move = false;
                        }))));
            }

            {
                // Starts from the Jump animation's cancel window, or from Atk4 (上挑斩) while
                // airborne, so it can follow the launch.
                AddActionInfo(
                  new ActionInfo("跳跃攻击",
                  0.5f + aiLevel * 0.05f, 1, 0,
                  3, 35,

                  new Condition(() =>
                  {
                      return chara.actionCancel && (chara.CheckAniName("Jump") || (chara.CheckAniName("Atk4") && !chara.ground));
                  }
                  ),

                  new EventInfo(new GeneralEvent((e) =>
                  {
                      chara.info.atkRate = 1.5f;//设置攻击倍率
                      chara.aniPlayer.Play(chara.ModAniName("JumpAtk"), 0);
                      chara.aniPlayer.speed = chara.info.atkSpeed;

                      chara.AddEffectEvent("effect", "ParSys/KnifeLight2", 1);
                      chara.AddAtkBoxEvent("atk", "ParSys/Light", new Vector3(5, -6, 0), 0.9f, 0.2f, true, 0.2f);
                      chara.aniPlayer.AddEvent(new EventInfo(new GeneralEvent(_e =>
                        {
                            Game.PlaySound("Knife", "wav", chara.transform.position, 0.2f + -0.0f, chara.info.atkSpeed - 0.1f);
                        }), "snd"));
                      chara.aimMove.move = false;
                  }))));
            }


            {
                // The condition has three branches. If the current move can't be cancelled, it
                // needs the base state and, under AI, an enemy within 1.5. If it can be cancelled
                // and the animation is none of Atk3/Atk2/Atk5/Dart/JumpAtk/Jump, it needs only
                // Atk, at any distance. Otherwise the distance rule applies again. Example: an AI
                // 2.0 away in Atk2's cancel window gets false; a player gets true.
                AddActionInfo(
                  new ActionInfo("上挑斩",
                  0.15f + aiLevel * 0.05f, 0, 0,
                  1.5f, 35,

                  new Condition(() =>
                      {
                          if (!chara.actionCancel)//检查动作能否取消
                          {
                              return chara.inBaseState && (enemyDistance <= 1.5f || !aiControl);//待机，移动状态
                          }
                          else
                              if (!(chara.CheckAniName("Atk3") || chara.CheckAniName("Atk2") || chara.CheckAniName("Atk5") || chara.CheckAniName("Dart") || chara.CheckAniName("JumpAtk") || chara.CheckAniName("Jump")))
                              {
                                  return chara.CheckAniName("Atk");
                              }
                          return enemyDistance <= 1.5f || !aiControl;
                      }
                      ),

                  new EventInfo(new GeneralEvent((e) =>
                  {
                      chara.info.atkRate = 2f;//设置攻击倍率
                      chara.aniPlayer.Play(chara.ModAniName("Atk4"), 0);
                      chara.aniPlayer.speed = chara.info.atkSpeed;

                      chara.AddEffectEvent("effect", "ParSys/KnifeLight2", 1);

                      //时机一到就逃逸
                      CharaCtl.AtkBoxEventParamsInfo aAB = new CharaCtl.AtkBoxEventParamsInfo("ParSys/Light");
                      aAB.sleepTime = 0.3f;
                      aAB.boxTime = 0.25f;
                      aAB.hitAir = true;
                      aAB.force = new Vector3(1f, 5, 0);
                      aAB.forceRate = 0.9f;


                      chara.AddAtkBoxEvent(aAB);
                      chara.aimMove.move = false;
                      chara.aniPlayer.AddEvent(new EventInfo(new GeneralEvent(_e =>
                        {
                            Game.PlaySound("Knife", "wav", chara.transform.position, 0.35f + -0.0f, chara.info.atkSpeed - 0.25f);
                        }), "snd"));


                      // The character itself is passed as parameter 0. At toJump, a living
                      // character on the ground is launched forward and up (faceRate×1.6, 5.5),
                      // while an airborne one only rises (0, 3). An AI also gets aimMove back so
                      // it can move after the launch.
                      chara.aniPlayer.AddEvent(new EventInfo(new GeneralEvent(_e =>
                      {
                          CharaCtl _chara = _e.GetParams<CharaCtl>(0);
                          if (_chara != null && _chara.isLiving)
                          {
                              if (_chara.ground)
                              {
                                  _chara.CreateNewF(new Vector3(_chara.faceRate * 1.6f, 5.5f, 0), 0.9f, false, true);
                              }
                              else
                                  _chara.CreateNewF(new Vector3(0, 3f, 0), 0.9f, false, true);
                              if (aiControl)
                              { chara.aimMove.move = true; }
                          }
                      }), "toJump", chara));
                      chara.aimMove.move = false;
                  }))));
            }

            {
                // Counterattack. Its condition needs the base state and an open shieldWasHit
                // window. Its first number grows by 0.1 per aiLevel, twice the rate of the combo
                // attacks.
                AddActionInfo(
                  new ActionInfo("盾破反击",
                  0.5f + aiLevel * 0.1f, 0, 0,
                  1.2f, 35,

                  new Condition(() =>
                      {
                          return chara.inBaseState &&
                           shieldWasHit;//待机，移动状态

                      }
                      ),

                  new EventInfo(new GeneralEvent((e) =>
                      {
                          chara.info.atkRate = 1f;//设置攻击倍率
                          chara.aniPlayer.Play(chara.ModAniName("ShieldBreak"), 0);
                          chara.aniPlayer.speed = chara.info.atkSpeed;

                          chara.AddEffectEvent("effect", "ParSys/ShieldBreakEffect", 1);
                          chara.specialStatus = CharaCtl.SpecialStatus.ShieldBreak;
                          chara.aniPlayer.AddEvent(new EventInfo(new GeneralEvent(_e =>
                          {
                              chara.specialStatus = CharaCtl.SpecialStatus.None;

                          }), "end", shieldWasHit));
                          CharaCtl.AtkBoxEventParamsInfo aAB = new CharaCtl.AtkBoxEventParamsInfo("ParSys/Light");
                          aAB.sleepTime = 0.35f;
                          aAB.boxTime = 0.35f;
                          chara.aniPlayer.AddEvent(new EventInfo(new GeneralEvent(_e =>
                          {
                              Vector3 atkV = new Vector3(7.5f * chara.faceRate, 0, 0);
                              chara.CreateNewF(atkV, 0.45f, true, true);
                              Game.PlaySound("ShieldAtk", "wav", chara.transform.position, 0.3f + -0.0f, 1.2f);
                          }), "atkF", shieldWasHit));
                          chara.aniPlayer.AddEvent(new EventInfo(new GeneralEvent(_e =>
                          {
                              GameHelp.SetAbsParent(EffectCtl.Create(chara.transform, chara.indicatorTrs.localPosition, "ParSys/Crit", 0).transform, chara.transform);

                          }), "critEffect", shieldWasHit));

                          // On contact the target is stunned ("Dizzy") and loses its forces, then
                          // it is pushed 15 units away from the attacker. The push uses the
                          // horizontal offset with z halved: an offset of (3,0,4) becomes (3,0,2),
                          // which normalizes to about (0.83,0,0.55) and gives roughly
                          // (12.5,0,8.3).
                          aAB.onAtkEnd = new EventInfo(new GeneralEvent(_e =>
                          {
                              CharaCtl _chara = _e.GetInvokeParams<CharaCtl>(1);
                              BuffCtl.Create(_chara, "Dizzy", 1, 3f);

                              F.RemoveAllF(_chara.transform, true);//移除全部力
                              Vector3 forceV = -chara.transform.position + _chara.transform.position;
                              forceV.y = 0; forceV.z *= 0.5f;
                              _chara.CreateNewF(forceV.normalized * 15, 0.5f, false, true);
                          }));

                          chara.AddAtkBoxEvent(aAB);
                          // This reset runs after the events above were registered, so they
                          // received shieldWasHit as true. Clearing it lets the counter fire once
                          // per window and makes 攻击1 available again.
                          shieldWasHit = false;
                          chara.aimMove.move = false;
                      }))));
            }

            {
                // Allowed only on the ground, when not already in Jump and when fLockState is
                // clear, from the base state or any cancel window.
                AddActionInfo(
                    new ActionInfo("跳跃",
                    0.2f + aiLevel * 0.1f, 0.1f, 0,
                    2, 35,

                    new Condition(() =>
                        {
                            return !chara.fLockState && //跳起是可以的
                                chara.ground && !chara.CheckAniName("Jump") &&//检查是否要执行的动作或动作组已经执行中
                                (chara.inBaseState || chara.actionCancel);//待机，移动状态
                        }
                        ),

                    new EventInfo(new GeneralEvent((e) =>
                        {
                            chara.aniPlayer.Play(chara.ModAniName("Jump"), 0);
                            chara.aniPlayer.speed = 1;
                            chara.aniPlayer.AddEvent(new EventInfo(new GeneralEvent(_e =>
                            {
                                // At takeoff, hitState is cleared and a 6.5 upward force is added.
                                // An AI also aims its movement at the enemy's position with y
                                // flattened to 0.
                                chara.hitState = false;
                                chara.CreateNewF(new Vector3(0, 6.5f, 0), 0.9f, false, true);
                                if (aiControl && enemy != null) chara.aimMove.Aim(enemy.transform.localPosition.SetY(0), true, true);
                                Game.PlaySound("JumpUp", "wav", chara.transform.position, 0.1f + -0.0f, 0.6f);
                            }), "beginJump"));

                            chara.aniPlayer.AddEvent(new EventInfo(new GeneralEvent(_e =>
                            {
                                chara.aniPlayer.speed = 0;//设0是模拟下落
                            }), "jumpUp"));
                            chara.aimMove.move = false;
                        }))));
            }

            {
                // Shield block. It needs shield above 0 and the ground. From the base state it is
                // always allowed. During a non-cancellable move, or during HitAir before its
                // grd→end part, it only continues a Shield animation that is not in its back→hit
                // reaction.
                AddActionInfo(
                   new ActionInfo("盾防",
                   0.05f + aiLevel * 0.05f, 0, 0,
                   1.5f, 35,

                   new Condition(() =>
                   {
                       if (chara.info.shield > 0 && chara.ground)
                       {
                           if (!chara.inBaseState && (!chara.actionCancel || chara.CheckAniName("HitAir")) && !chara.CheckAniName("HitAir", "grd", "end"))//必须得用CheckAniName，不知道为什么直接用animation进行状态判断在这里不准
                           {
                               return chara.CheckAniName("Shield") && !chara.CheckAniName("Shield", "back", "hit");
                           }
                           return true;//待机，移动状态
                       }
                       return false;
                   }
                   ),


                   new EventInfo(new GeneralEvent((e) =>
                   {
                       // The 10 stamina cost is paid only when entering the shield from a cancel
                       // window; calls that continue an active Shield cost nothing.
                       if (!chara.CheckAniName("Shield") && chara.actionCancel) chara.info.sp -= 10;//招架动作消耗体力
                        //一些数值的设置
                        shieldBarCtl.alpha = 1;//设为显示
                        shieldBarAlphaTimer.timer = 0;//重置不可见计时

                       Vector3 v = chara.GetDirectionBias(true);//获取按键偏向
                       if (v != Vector3.zero)//移动校正，播放方向不一致的移动招架动画
                        {
                           // A positive v.x×faceRate means input toward the facing, which plays
                           // the begin→move part; other input plays move→back. Either way it moves
                           // at 20% of movSpeed (movSpeed 4 gives 0.8).
                           if (v.x * chara.faceRate > 0)
                           {
                               chara.CheckUnAniCirclePlay("Shield", "begin", "move", 0.35f);
                           }
                           else
                           {
                               chara.CheckUnAniCirclePlay("Shield", "move", "back", 0.35f);
                           }

                           chara.aimMove.v = chara.info.movSpeed * 0.2f;
                           chara.aimMove.Aim(chara.transform.localPosition + v.normalized, true, true);
                       }
                       else
                       {//停止移动，播放正常招架
                           // With no input, the begin loop restarts unless the back→hit reaction
                           // is playing. Movement stops and speed returns to 1 only when that play
                           // succeeds.
                           if (!chara.CheckAniName("Shield", "back", "hit") &&//不在某些招架动作的过程中
                               chara.CheckUnAniCirclePlay("Shield", "begin", "begin", 1))//可以进入循环过程
                            {
                               chara.aimMove.move = false;
                               chara.aniPlayer.speed = 1;
                           }
                       }
                   }))));
            }
            {
                // Drops any Shield animation back to Idle. Neither this action nor 盾防 is named in
                // OnUpdate's key mapping.
                AddActionInfo(
                  new ActionInfo("盾防解除",
                  0.2f, 0, 0,
                  1000, 180,

                  new Condition(() =>
                      {
                          return chara.CheckAniName("Shield");//必须得用CheckAniName，不知道为什么直接用animation进行状态判断在这里不准
                      }
                      ),

                  new EventInfo(new GeneralEvent((e) =>
                  {
                      chara.aniPlayer.Play(chara.ModAniName("Idle"), 0);
                      chara.aniPlayer.speed = 1;
                  }))

                  ));
            }
        }
        /// <summary>
        /// 事件/被攻击事件
        /// </summary>
        protected override void OnHitEvent(EventInfo eventInfo)
        {
            CharaCtl atkCtl = eventInfo.GetParams<CharaCtl>(1);//获取攻击者
            float value = eventInfo.GetParams<float>(2);//获取攻击值

            //"正常情况下，基础攻击里是不会让atkCtl为null的，因为总有个地方给他标记上。但是有时候也会出现特殊的情况，那就是有些攻击会绕开基地代码，
            //比如火球地上烧等等，但一般出这种情况后，角色的引用和其他数据都会因为这种攻击type的设置不完善而乱套，做的时候得注意。");

            if (atkCtl == null || !atkCtl.isLiving) return;//特殊情况，有时没有；这里我觉得不应该给null，不然所有控制都无法完成了

            // An attacker at exactly the same x counts as coming from the left, so that hit is
            // frontal only when faceRate is -1.
            bool hitFromRight = atkCtl.transform.position.x > chara.transform.position.x;
            if ((hitFromRight && chara.faceRate == 1) || (!hitFromRight && chara.faceRate == -1))//如果被正面击中
            {
                if (chara.CheckAniName("Shield"))
                {
                    shieldBarCtl.alpha = 1;//设为显示
                    shieldBarAlphaTimer.timer = 0;//重置不可见计时

                    // The full hit is absorbed even when the shield is short: shield 3 against a
                    // hit of 10 leaves shield 0 and damage 0, and then takes the broken branch.
                    chara.info.shield -= value;
                    if (chara.info.shield < 0) chara.info.shield = 0;
                    eventInfo.SetParams(2, 0.0f);//将被攻击值消除
                    if (chara.info.shield == 0)
                    {
                        // Dart is held for the ShieldBroken animation and cleared at its end
                        // marker.
                        chara.specialStatus = CharaCtl.SpecialStatus.Dart;


                        chara.UnSamePlay("ShieldBroken", null);
                        chara.aniPlayer.AddEvent(new EventInfo(new GeneralEvent(e =>
                        {
                            EffectCtl.Create(chara.transform, chara.indicatorTrs.localPosition, "ParSys/ShieldBroken");
                        }), "effect"));
                        chara.aniPlayer.AddEvent(new EventInfo(new GeneralEvent(e =>
                        {
                            chara.specialStatus = CharaCtl.SpecialStatus.None;
                        }), "end"));
                        chara.aniPlayer.AddEvent(new EventInfo(new GeneralEvent(_e =>
                        {
                            Game.PlaySound("ShieldBreak", "wav", chara.transform.position, 0.5f + 0.0f, 1f);
                        }), "snd"));
                    }
                    else
                    {
                        EffectCtl.Create(chara.transform, chara.indicatorTrs.localPosition, "ParSys/ShieldHit");
                        chara.UnSamePlay("Shield", "back", "hit", null);
                        Game.PlaySound("ShieldHit", "wav", chara.transform.position, 0.5f + -0.0f, 0.7f);
                    }



                    // Every frontal shielded hit, whether it breaks the shield or not, opens or
                    // restarts the shieldWasHit window and its circle effect.
                    shieldWasHitEventCtl = AfterImageCtl.CreateCircleEffect(chara.transform, Color.red, Color.blue, 2, 0.05f, 0.25f);
                    shieldWasHit = true;
                    shieldWasHitCdTimer.timer = 0;
                    chara.aniPlayer.speed = 1;

                    // The attacker's forces are reflected: x is reversed and halved, y and z are
                    // kept, and bind is cleared. (8,1,0) becomes (-4,1,0).
                    List<F> fList = F.GetFList(atkCtl.gameObject);
                    if (fList != null)
                        for (int i = 0; i < fList.Count; i++)
                        {
                            fList[i].f = new Vector3(-fList[i].f.x * 0.5f, fList[i].f.y, fList[i].f.z);
                            fList[i].bind = null;
                        }

                    // A flying attacker is also stunned and put into its air or ground hit
                    // reaction, depending on airState.
                    if (atkCtl.info.fly)
                    {
                        BuffCtl.Create(atkCtl, "Dizzy", 1, 5);

                        atkCtl.hitState = true;
                        atkCtl.aimMove.move = false;
                        if (atkCtl.airState)
                        {
                            atkCtl.PlayHitAir();
                        }
                        else atkCtl.PlayHit(true);
                    }
                }
            }

            // This runs for every hit from a living attacker, frontal or not, blocked or not.
            // Regeneration is locked for 6 when the shield is empty and 3 otherwise.
            lockShieldRecovery = true;
            lockShieldRecoveryTimer.Use();
            if (chara.info.shield == 0)
            {
                lockShieldRecoveryTimer.cdTime = 6;
            }
            else lockShieldRecoveryTimer.cdTime = 3;
        }
        /// <summary>
        /// 事件/攻击结束事件
        /// </summary>
        protected override void OnAtkEndEvent(EventInfo eventInfo)
        {
        }

        /// <summary>
        /// 事件/逻辑更新
        /// </summary>
        protected override void OnUpdate()
        {
            #region 一些数值的更新OnUpDate
            {
                // Shield bookkeeping runs every frame, before the control-state return below.
                base.OnUpdate();

                // While regeneration is locked, the bar tints toward red if the shield is empty
                // and toward orange otherwise. LerpUnclamped uses t = 5×delta, so at 60 fps t ≈
                // 0.083 and each frame closes about 8% of the gap; a frame longer than 0.2 s makes
                // t exceed 1.
                if (lockShieldRecovery)
                {
                    lockShieldRecoveryTimer.Renew();
                    if (lockShieldRecoveryTimer.canUse)
                    {
                        // The lock ends once the timer set by OnHitEvent becomes usable.
                        lockShieldRecovery = false;
                        lockShieldRecoveryTimer.Use();
                    }
                    if (chara.info.shieldRate == 0)
                    {
                        shieldBarCtl.gradientColors[0] = Color.LerpUnclamped(shieldBarCtl.gradientColors[0], Color.red, Game.RealDeltaTime(true) * 5);
                        shieldBarCtl.backGroundImage.color = shieldBarCtl.gradientColors[0];
                    }
                    else
                    {
                        shieldBarCtl.gradientColors[0] = Color.LerpUnclamped(shieldBarCtl.gradientColors[0], new Color(1, 0.5f, 0), Game.RealDeltaTime(true) * 5);
                        shieldBarCtl.backGroundImage.color = shieldBarCtl.gradientColors[0];
                    }
                }
                else
                {
                    // The fade-out starts only after the alpha timer has run and the shield is
                    // full. Colours ease back to white on black, and alpha drops by delta each
                    // frame, so it goes from 1 to about 0 in one second.
                    shieldBarAlphaTimer.Renew();

                    if (shieldBarAlphaTimer.canUse && chara.info.shieldRate == 1)//盾值槽渐隐渐变
                    {
                        shieldBarCtl.gradientColors[0] = Color.LerpUnclamped(shieldBarCtl.gradientColors[0], Color.white, Game.RealDeltaTime(true) * 5);
                        shieldBarCtl.backGroundImage.color = Color.LerpUnclamped(shieldBarCtl.backGroundImage.color, Color.black, Game.RealDeltaTime(true) * 5);
                        if (shieldBarCtl.alpha > 0) shieldBarCtl.alpha -= Game.RealDeltaTime(true);
                    }
                }

                // The shield grows by shieldRevSpeed per second only while unlocked, and any value
                // at or above maxShield is snapped back to maxShield.
                if (chara.info.shield < chara.info.maxShield)
                {
                    if (!lockShieldRecovery)
                        chara.info.shield += Game.RealDeltaTime(true) * chara.info.shieldRevSpeed;
                }
                else chara.info.shield = chara.info.maxShield;
                shieldBarCtl.rate = chara.info.shieldRate;//更新UI参数
            }
            #endregion

            // Everything below is skipped while the character is in a control state or its
            // animation is locked. During those states the shieldWasHit window does not count down
            // and keys are ignored.
            if (chara.inControlState || chara.lockAniPlay) return;//动作执行的状态返回

            #region 动作执行相关的更新
            if (shieldWasHit)//短时间盾变色
            {
                shieldWasHitCdTimer.Renew();
                if (shieldWasHitCdTimer.canUse)
                {
                    shieldWasHit = false;
                    shieldWasHitCdTimer.Use();
                }
            }


            #region 角色控制操作
            if (!aiControl)
            {
                if (chara != null && chara.controler != null)
                {
                    if (chara.controler.KeyDown(KeyEnum.AttackA))//攻击
                    {
                        // The combo stages are tried in order, and short-circuiting stops at the
                        // first one that starts; only if all fail is 跳跃攻击 tried. 攻击4 is not in
                        // this chain.
                        if (!ExecuteAction("攻击1") && !ExecuteAction("攻击2") && !ExecuteAction("攻击3"))
                            ExecuteAction("跳跃攻击", false, 8, true);
                    }

                    if (chara.controler.KeyDown(KeyEnum.AttackB))//大攻击
                    {
                        {
                            // While the shieldWasHit window is open the counter takes priority;
                            // otherwise the heavy key tries 上挑斩.
                            if (!ExecuteAction("盾破反击"))
                            {
                                ExecuteAction("上挑斩", false, 15, true);
                            }
                        }
                    }

                    if (chara.controler.KeyDown(KeyEnum.Jump))//跳跃
                    {
                        ExecuteAction("跳跃", false, 20, true);
                    }
                }
            }
            #endregion
            #endregion
        }
    }
}
