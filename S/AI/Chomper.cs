/*
 * Defines a ranged enemy that lobs seed projectiles and can burrow underground to reposition.
 * InfoInit sets its base stats, and ActionInit registers three actions, each gated on the
 * character being in its base state. Two of them are seed shots. The third starts a burrow: the
 * character becomes invincible, and a "grd" animation callback sets inGroundState. While that flag
 * is set, OnUpdate watches goundCDTimer; once the timer is ready it plays the break-out animation,
 * and that animation's callback restores the speed, aim distance and status values from InfoInit.
 */
using UnityEngine;
using S.AI;

namespace S.AI
{
    public class Chomper : AIMain
    {
        /// <summary>
        /// Used when the burrow starts and checked only while inGroundState is set, so its 1.5 s
        /// decides how long the character stays underground before breaking out.
        /// </summary>
        private CDTimer goundCDTimer = new CDTimer(1.5f);
        /// <summary>
        /// True from the burrow's "grd" callback until the break-out callback. OnUpdate does no
        /// burrow work while it is false.
        /// </summary>
        private bool inGroundState = false;

        protected override void InfoInit()
        {
            // The break-out callback resets baseMovSpeed to 1, so a change here must also be made
            // there.
            chara.info.baseMovSpeed = 1;
            chara.info.converselyTime = 0.5f;

            chara.info.atk = 5;
            chara.info.def = 0;
            chara.info.hp = chara.info.maxHp = 65;
            chara.info.gold = 4;
            chara.info.fRate = 0.8f;

            // The burrow raises this to 10 and the break-out callback sets it back to 5.
            lastAimDistance = 5;
            baseMoveType = BaseMoveType.RAN;
        }

        protected override void OnDeathEvent(EventInfo eventInfo)
        {
            Game.PlaySound("DeathBreak", "wav", chara.transform.position, 0.5f, 1.3f);
            DeathBreak();
        }

        protected override void ActionInit()
        {
            AddActionInfo(new ActionInfo("攻击1", 2F, 0, 0.5f, 6, 45, new Condition(() =>
            {
                return chara.inBaseState;
            }), new EventInfo(new GeneralEvent((e) =>
            {
                chara.info.atkRate = 1;
                chara.aniPlayer.Play(chara.ModAniName("Atk"));
                chara.aniPlayer.speed = chara.info.atkSpeed;

                chara.AddEffectEvent("effect", "ParSys/KnifeLight4");
                chara.AddAtkBoxEvent("atk", "ParSys/Strike", new Vector3(3, 0, 0), 0.5f, 0.15f);

                chara.aniPlayer.AddEvent(new EventInfo(new GeneralEvent((_e) => 
                {
                    Game.PlaySound("Knife", "wav", chara.transform.position, 0.25f, chara.info.atkSpeed);
                }), "snd"));

                // Captured when the action starts and passed to the "shoot" event as parameter 0,
                // so the shot aims at where the enemy was at that moment, not where it is on
                // release.
                var enemyDelta = chara.GetLocalDeltaVector(enemy);
                chara.aniPlayer.AddEvent(new EventInfo(new GeneralEvent((EventInfo _e) => 
                {
                    var param = new CharaCtl.AtkBoxEventParamsInfo("ParSys/Light");
                    param.hitAir = false;
                    param.force = new Vector3(2, 0, 0);
                    param.forceRate = 0.8f;

                    var seed = chara.AddArrowCtlEvent("Seed", chara.indicatorTrs.position, param, true);

                    // Runs with the impact position as invoke parameter 0 and spawns a spark
                    // effect there.
                    seed.onEndEvent = new EventInfo(new GeneralEvent((__e) => 
                    {
                        EffectCtl.Create(__e.GetInvokeParams<Vector3>(0), "ParSys/SeedSpark");
                    }));

                    // The seed is passed as parameter 0. When its attack box ends, this handler
                    // forwards the impact position to the seed's end event and then destroys the
                    // seed object.
                    param.onAtkEnd = new EventInfo(new GeneralEvent((____e) => 
                    {
                        ArrowCtl ins = ____e.GetParams<ArrowCtl>(0);
                        Vector3 position = ____e.GetInvokeParams<Vector3>(0);

                        ins.onEndEvent.Invoke(position);
                        Destroy(ins.gameObject);
                    }), "", new object[] { seed });

                    var delta = _e.GetParams<Vector3>(0);

                    chara.FacingPosition(chara.transform.position + delta);
                    // The launch force is half of three times the aim delta plus 5 upward. For a
                    // delta of (4, 0, 0) it is (6, 5, 0), a shallow lob.
                    F.CreateF(seed.transform, delta * 3f * 0.5f + Vector3.up * 5f);
                }), "shoot", new object[] { enemyDelta }));

                chara.aimMove.move = false;
            }))));
            AddActionInfo(new ActionInfo("攻击2", 1F, 0, 3, 8, 180, new Condition(() =>
            {
                return chara.inBaseState;
            }), new EventInfo(new GeneralEvent((e) =>
            {
                chara.info.atkRate = 1;
                chara.aniPlayer.Play(chara.ModAniName("Atk2"));
                chara.aniPlayer.speed = chara.info.atkSpeed;

                chara.aniPlayer.AddEvent(new EventInfo(new GeneralEvent((_e) =>
                {
                    Game.PlaySound("Knife", "wav", chara.transform.position, 0.25f, chara.info.atkSpeed);
                }), "snd"));

                var enemyDelta = chara.GetLocalDeltaVector(enemy);
                chara.aniPlayer.AddEvent(new EventInfo(new GeneralEvent((EventInfo _e) =>
                {
                    var param = new CharaCtl.AtkBoxEventParamsInfo("ParSys/Light");
                    param.hitAir = true;
                    param.force = new Vector3(2, 3, 0);
                    param.forceRate = 0.8f;

                    var seed = chara.AddArrowCtlEvent("Seed2", chara.indicatorTrs.position, param, true);

                    seed.onEndEvent = new EventInfo(new GeneralEvent((__e) => 
                    {
                        var pos = __e.GetInvokeParams<Vector3>(0);

                        EffectCtl.Create(pos, "ParSys/SeedSpark2");
                        // The gas cloud reads the touched character from invoke parameter 3 and
                        // poisons only characters on another team.
                        FluidTriggerCtl.Create("Gas", pos, 1, new EventInfo(new GeneralEvent((___e) => 
                        {
                            var target = ___e.GetInvokeParams<CharaCtl>(3);

                            if (target.info.team != chara.info.team)
                            {
                                BuffCtl.Create(target, "Poisoning", 1, 5);
                            }
                        })));
                    }));

                    param.onAtkEnd = new EventInfo(new GeneralEvent((____e) => 
                    {
                        ArrowCtl ins = ____e.GetParams<ArrowCtl>(0);
                        Vector3 position = ____e.GetInvokeParams<Vector3>(0);

                        ins.onEndEvent.Invoke(position);
                        Destroy(ins.gameObject);
                    }), "", new object[] { seed });

                    var delta = _e.GetParams<Vector3>(0);

                    chara.FacingPosition(chara.transform.position + delta);
                    // The horizontal share is smaller and the upward share larger than in the
                    // first shot. A delta of (4, 0, 0) gives (3, 10, 0), a steeper arc that lands
                    // closer.
                    F.CreateF(seed.transform, delta * 1.5f * 0.5f + Vector3.up * 10f);
                }), "shoot", new object[] { enemyDelta }));

                chara.aimMove.move = false;
            }))));


            AddActionInfo(new ActionInfo("遁地", 1F, 0f, 0, 2.5f, 180, new Condition(() =>
            {
                return chara.inBaseState;
            }), new EventInfo(new GeneralEvent((e) =>
            {
                chara.info.atkRate = 1;
                // Starts the timer that OnUpdate later checks to decide when to break out.
                goundCDTimer.Use();
                chara.specialStatus = CharaCtl.SpecialStatus.Invincible;
                // Runs when the "grd" tag is reached. Only then does the burrowed phase begin:
                // speed rises to 3.5, movement is turned on, and aimMove.v is refreshed from
                // movSpeed.
                chara.PlayAniSleepWithTag("Ground", "start", "grd", new EventInfo(new GeneralEvent((_e) => 
                {
                    inGroundState = true;
                    autoMove = true;
                    chara.info.baseMovSpeed = 3.5f;
                    chara.aimMove.move = true;
                    chara.fLockState = true;
                    chara.aimMove.v = chara.info.movSpeed;
                })));

                chara.aniPlayer.speed = chara.info.atkSpeed;


                // Movement stays off during the dive animation, until the "grd" callback turns it
                // back on.
                chara.aimMove.move = false;
                updateActRate = false;
                // While burrowed the aim distance is 10. The break-out callback resets it to 5.
                lastAimDistance = 10;
            }))));

        }

        protected override void OnUpdate()
        {
            base.OnUpdate();

            if (inGroundState)
            {
                goundCDTimer.Renew();

                // Once the timer is ready, the break-out animation plays. Its callback undoes
                // every change made by the burrow action and the "grd" callback.
                if (goundCDTimer.canUse)
                {
                    chara.PlayAniSleepWithTag("Ground", "grd", "break", new EventInfo(new GeneralEvent((_e) => 
                    {
                        inGroundState = false;
                        chara.specialStatus = CharaCtl.SpecialStatus.Normal;

                        updateActRate = true;
                        chara.fLockState = false;
                        chara.info.baseMovSpeed = 1;
                        chara.aimMove.v = chara.info.movSpeed;
                        chara.aniPlayer.speed = 1;
                        lastAimDistance = 5;
                    })));
                    chara.aimMove.move = false;
                    autoMove = false;
                    chara.aniPlayer.speed = 1;

                    // Using the timer again keeps the next frames, before the break-out callback
                    // clears inGroundState, from starting another break-out.
                    goundCDTimer.Use();
                }
                else if(!chara.CheckAniName("Ground", "grd", "break"))
                {
                    // While the timer is not ready and the break-out animation is not playing,
                    // this keeps the underground animation going at normal speed.
                    chara.UnSamePlay("Ground", "willGrd", "grd");
                    chara.aniPlayer.speed = 1;
                }
            }
        }
    }
}
