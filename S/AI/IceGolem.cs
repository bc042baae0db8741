/*
 * Defines a Golem variant that adds a ring-shaped stone shockwave, a grab-and-throw, and a
 * tracking ice laser on top of Golem's own actions. ActionInit first lets the base class register
 * its actions, then replaces "攻击2" and adds the grab and the freeze. Each action's timing is
 * driven by named animation events on chara.aniPlayer, and the delayed work is scheduled through
 * GameManager tasks and CircleEventCtl loops. OnUpdate recomputes the three cooldowns from the
 * battle difficulty every frame before renewing them. catchEnemy carries the grabbed character
 * from the grab event to the throw event, and OnHitEvent can start a grab as a counter when the
 * golem is hit.
 */
using UnityEngine;

namespace S.AI
{
    public class IceGolem : Golem
    {
        /// <summary>
        /// Holds the grabbed character from the "catch" collider hit until the "throw" event. Null
        /// means nothing is held, and the grab collider ignores further hits while it is set.
        /// </summary>
        private CharaCtl catchEnemy;
        /// <summary>
        /// Ground-level point the ice laser moves toward. The 0.15 s loop refreshes it from the
        /// enemy's position.
        /// </summary>
        private Vector3 aimPosition;

        /// <summary>
        /// These starting cooldowns are replaced in OnUpdate on every frame, so the values that
        /// take effect are the ones computed there.
        /// </summary>
        private CDTimer shackCDTimer = new CDTimer(5);
        private CDTimer catchCDTimer = new CDTimer(10);
        private CDTimer eyeCDTimer = new CDTimer(5);

        protected override void InfoInit()
        {
            chara.info.atkSpeed = 1;
            chara.info.baseMovSpeed = 1.5f;
            chara.info.converselyTime = 0.5f;

            chara.info.atk = 5;
            chara.info.def = 5;
            chara.info.hp = chara.info.maxHp = 420;
            chara.info.gold = 15;
            chara.info.fRate = 0.8f;
            chara.info.ctlRate = 0.5f;

            baseMoveType = BaseMoveType.F2F;

            maxDefCout = defCout = 3;
            defRate = 0.8f;
        }

        protected override void ActionInit()
        {
            // The base actions must be registered first, so that OverrideActionInfo has a "攻击2"
            // entry to replace.
            base.ActionInit();

            OverrideActionInfo(new ActionInfo("攻击2", 1F, 0, 1, 10, 180, new Condition(() =>
            {
                // The action can start from the base state, or as a cancel when actionCancel is
                // set and both animation checks pass. In either case the shockwave timer must be
                // ready.
                return (chara.inBaseState || (chara.actionCancel && chara.CheckAniName("Block") && chara.CheckAniName("Atk"))) && shackCDTimer.canUse;
            }), new EventInfo(new GeneralEvent((e) =>
            {
                chara.info.atkRate = 2;

                shackCDTimer.Use();
                Game.PlaySound("MinotaurAtk2", "wav", chara.transform.position, 0.5f, 1.2f);
                chara.aniPlayer.Play(chara.ModAniName("Atk2"));
                chara.aniPlayer.speed = chara.info.atkSpeed;

                chara.AddAtkBoxEvent("atk", "ParSys/Strike", new Vector3(3, 3, 0), 0.5f, 0.15f, true);

                // The golem is invincible from the start of the stomp until the "end" event, which
                // also removes the circle effect.
                chara.specialStatus = CharaCtl.SpecialStatus.Invincible;

                var cirCtl = AfterImageCtl.CreateCircleEffect(chara.transform, Color.red, Color.yellow, 100, 0.05f);

                chara.aniPlayer.AddEvent(new EventInfo(new GeneralEvent((_e) => 
                {
                    chara.specialStatus = CharaCtl.SpecialStatus.Normal;
                    Destroy(cirCtl);
                }), "end"));

                chara.aniPlayer.AddEvent(new EventInfo(new GeneralEvent((_e) =>
                {
                    EffectCtl.Create(chara.indicatorTrs.position, "ParSys/AtkBreakEffectMid", 0).OrderBind(chara.order);

                    // Schedules three rings, 0.5 s apart. The loop index and the indicator
                    // position at stomp time go in as parameters, so every ring is centred on the
                    // stomp point even if the golem moves later.
                    for (int i = 0; i < 3; i++)
                    {
                        GameManager.AddTask(i * 0.5f, new EventInfo(new GeneralEvent((__e) => 
                        {
                            // These tasks run later, when the golem or its enemy may already be
                            // gone.
                            if (enemy == null || chara == null)
                            {
                                return;
                            }

                            int j = __e.GetParams<int>(0);
                            Vector3 aimPos = __e.GetParams<Vector3>(1);

                            float ranR = GameHelp.Random(0, 360);
                            // Ring j has (j + 1) * 8 stones, evenly spaced after a random
                            // rotation: 8 stones at 45°, then 16 at 22.5°, then 24 at 15°.
                            var rateSpace = 360f / ((j + 1) * 8);
                            Game.PlaySound("StoneBreak", "wav", chara.transform.position, 0.5f, 1.2f);

                            for (int k = 0; k < (j + 1) * 8; k++)
                            {
                                var eff = EffectCtl.Create(Vector3.zero, "ParSys/Stone2");
                                // The ring radius is j * 2 + 1.5, giving 1.5, 3.5 and 5.5 for the
                                // three rings.
                                var tarPos = aimPos.CenteringOnPositionRayToPoint(k * rateSpace + ranR, j * 2 + 1.5f, "Y");
                                // Sets the stone on the ground plane whatever the height of the
                                // indicator.
                                tarPos.y = 0;
                                eff.transform.position = tarPos;


                                var atkParam = new CharaCtl.AtkBoxEventParamsInfo();
                                atkParam.tag = "atk";
                                atkParam.hitAir = true;
                                atkParam.forceRate = 0.5f;
                                atkParam.force = new Vector3(3, 5, 0);
                                atkParam.effect = "ParSys/Strike";
                                atkParam.sleepTime = 0.35f;
                                atkParam.boxTime = 0.66f;

                                // Each stone gets its own attack box credited to the golem, so
                                // every stone hits on its own.
                                eff.AddAtkBoxEvent(atkParam, chara);
                            }
                        }), "", new object[] { i, chara.indicatorTrs.position }), true);
                    }

                    // From 0.1 s to 0.8 s after the stomp the animation runs at a tenth of its
                    // speed, then returns to normal.
                    GameManager.AddTask(0.1f, new EventInfo(new GeneralEvent((__e) =>
                    {
                        chara.aniPlayer.speedRate = 0.1f;
                    })), true);
                    GameManager.AddTask(0.8f, new EventInfo(new GeneralEvent((__e) =>
                    {
                        chara.aniPlayer.speedRate = 1;
                    })), true);
                }), "stone"));

                chara.aniPlayer.AddEvent(new EventInfo(new GeneralEvent((_e) =>
                {
                    Game.PlaySound("Knife", "wav", chara.transform.position, 0.25f, chara.info.atkSpeed);
                }), "snd"));

                chara.aimMove.move = false;
            }))));

            AddActionInfo(new ActionInfo("抓取", 0.25F, 0, 0, 4, 35, new Condition(() =>
            {
                return chara.inBaseState && catchCDTimer.canUse;
            }), new EventInfo(new GeneralEvent((e) =>
            {
                Game.PlaySound("StoneCatch", "wav", 0.3f);

                catchCDTimer.Use();

                chara.info.atkRate = 1;
                chara.aniPlayer.Play("Catch");
                chara.aniPlayer.speed = chara.info.atkSpeed;

                // GetAndLock lasts until the "end" event, which also removes the blue and green
                // circle effect.
                chara.specialStatus = CharaCtl.SpecialStatus.GetAndLock;

                var cirCtl = AfterImageCtl.CreateCircleEffect(chara.transform, Color.blue, Color.green, 100, 0.05f);

                chara.aniPlayer.AddEvent(new EventInfo(new GeneralEvent((_e) =>
                {
                    chara.specialStatus = CharaCtl.SpecialStatus.Normal;
                    Destroy(cirCtl);
                }), "end"));

                chara.aniPlayer.AddEvent(new EventInfo(new GeneralEvent((_e) =>
                {
                    // The result of ValueLimitFurmula is mapped linearly to 0.25 + 0.75 × value. A
                    // value of 1 gives full speed, and 0.5 gives 0.625.
                    chara.aniPlayer.speedRate = (aiLevel.ValueLimitFurmula(0.5f, 1, 1)) * 0.75f + 0.25f;
                }), "speedRate"));

                chara.aniPlayer.AddEvent(new EventInfo(new GeneralEvent((_e) =>
                {
                    var pos = chara.indicatorTrs.position;
                    // A short-lived collider is placed at the indicator and follows the golem's
                    // transform. The first enemy it touches is grabbed.
                    ColliderCtl.Create(pos, 0.7f, new EventInfo(new GeneralEvent((__e) =>
                    {
                        // Once someone is held, further touches are ignored, so only one character
                        // can be grabbed at a time.
                        if (catchEnemy != null)
                        {
                            return;
                        }

                        Vector3 point = __e.GetInvokeParams<Vector3>(0);
                        CharaCtl target = __e.GetInvokeParams<CharaCtl>(3);

                        if (target != null && chara != null && target.info.team != chara.info.team)
                        {
                            ColliderCtl ins = __e.GetInvokeParams<ColliderCtl>(2);

                            // Freezes the victim: its animation is locked, its forces are cleared,
                            // its force state is locked, it becomes invincible, and it cannot
                            // move.
                            target.aniPlayer.PlayWithTag(target.ModAniName("Hit"), "sleep");
                            target.lockAniPlay = true;
                            target.transform.RemoveAllF(true);

                            target.fLockState = true;
                            target.specialStatus = CharaCtl.SpecialStatus.Invincible;

                            target.aimMove.move = false;

                            // Parents the victim to the golem's "Catch" part. The victim is offset
                            // by minus its indicator's local position, so its indicator sits on
                            // the catch point.
                            target.transform.SetAbsParent(chara.GetPart("Catch").render.transform);
                            target.transform.localPosition = -target.indicatorTrs.localPosition;
                            target.rigidCollider.isTrigger = true;
                            // Turning the victim's collider into a trigger and its body kinematic
                            // lets it ride along with the golem without physics pushing it away.
                            target.rigidbody.isKinematic = true;
                            catchEnemy = target;

                            // Removing the collider right away also stops any more grab attempts
                            // from this swing.
                            Destroy(ins.gameObject);
                        }
                    })), null, 0.3f, chara.transform);

                    if (enemy != null)
                    {
                        // The enemy's delta toward the golem is negated and scaled by 5. It is
                        // given to the golem as a 0.5 s force, so the golem lunges during the
                        // grab.
                        var enemyDelta = enemy.GetLocalDeltaVector(chara);
                        chara.CreateNewF(-enemyDelta * 5, 0.5f);
                    }
                }), "catch"));

                chara.aniPlayer.AddEvent(new EventInfo(new GeneralEvent((_e) =>
                {
                    // If the grab missed, the cancel animation plays at normal speed instead of
                    // the throw.
                    if (catchEnemy == null)
                    {
                        chara.aniPlayer.Play(chara.ModAniName("CatchCancel"));
                        chara.aniPlayer.speed = 1;
                    }
                }), "check"));


                chara.aniPlayer.AddEvent(new EventInfo(new GeneralEvent((__e) =>
                {
                    // Gives back everything the grab took away: animation and force locks,
                    // trigger, gravity and kinematic state. It also returns the victim to the
                    // scene root with its original scale and no rotation.
                    if (catchEnemy != null)
                    {
                        catchEnemy.lockAniPlay = false;
                        catchEnemy.fLockState = false;
                        catchEnemy.hitState = true;
                        catchEnemy.PlayHitAir();
                        catchEnemy.rigidCollider.isTrigger = false;
                        catchEnemy.rigidbody.useGravity = true;
                        // Throws the victim 15 units along the golem's facing and 5 units up.
                        catchEnemy.CreateNewF(new Vector3(chara.faceRate * 15, 5, 0), 0.8f, false, true);
                        catchEnemy.rigidbody.isKinematic = false;
                        catchEnemy.transform.parent = GameManager.objRoot;
                        catchEnemy.transform.localScale = catchEnemy.orgScale;
                        catchEnemy.transform.localEulerAngles = Vector3.zero;

                        var target = catchEnemy;
                        // This collider travels with the thrown victim, which is passed as
                        // parameter 0. It hurts only the victim's own teammates, never the victim
                        // itself, so the body becomes a projectile against its allies.
                        ColliderCtl.Create(target.shapeCollider.bounds.center, target.shapeCollider.transform.localScale, new EventInfo(new GeneralEvent((___e) =>
                        {
                            Vector3 point = ___e.GetInvokeParams<Vector3>(0);
                            CharaCtl hitTarget = ___e.GetInvokeParams<CharaCtl>(3);
                            var self = ___e.GetParams<CharaCtl>(0);

                            if (hitTarget != null && self != null && hitTarget.info.team == self.info.team && self != hitTarget)
                            {
                                ColliderCtl ins = ___e.GetInvokeParams<ColliderCtl>(2);

                                EffectCtl.Create(point, "ParSys/Strike", 0).OrderBind(hitTarget.order);
                                // Damage uses the golem's attack: with atk 5, a teammate struck by
                                // the body loses 5 hp.
                                float damageValue = chara.info.atk * 1f;
                                hitTarget.CreateDamageNumCtl(point, damageValue, 1, "");
                                hitTarget.info.hp -= damageValue;

                                Vector3 force = self.GetLocalDeltaVector(hitTarget).normalized;
                                // The knockback points away from the thrown body, with its
                                // vertical part forced to 10 for a pop-up.
                                force.y = 10;
                                hitTarget.CreateNewF(force, 0.5f);

                                hitTarget.ToHitState(0.2f);
                                // Both the struck character and the thrown body go into short hit
                                // states. The collider also pauses for 0.15 s, so one touch does
                                // not hit on every frame.
                                self.ToHitState(0.15f);
                                ins.SetSleepTime(0.15f);
                            }
                        }), "", new object[] { target }), null, 0.3f, catchEnemy.transform);

                        catchEnemy.AddJumpGroundEvent(new EventInfo(new GeneralEvent((___e) =>
                        {
                            var target2 = ___e.GetInvokeParams<CharaCtl>(0);
                            var eff2 = EffectCtl.Create(target2.transform.position + Vector3.up * 0.1f, "ParSys/AtkBreakEffect2");
                            eff2.OrderBind(target2.order);
                            eff2.transform.localScale = Vector3.one * 0.3f;

                            // On landing the victim takes 1.5 × the golem's attack plus 10% of its
                            // own max hp. With atk 5 and maxHp 200 that is 7.5 + 20 = 27.5.
                            float damageValue = chara.info.atk * 1.5f + target2.info.maxHp * 0.1f;
                            target2.CreateDamageNumCtl(target2.transform.position, damageValue, 1F, "");
                            target2.info.hp -= damageValue;

                            target2.transform.RemoveAllF(true);

                            // The invincibility set at the grab ends only here, when the victim
                            // lands.
                            target2.specialStatus = CharaCtl.SpecialStatus.Normal;
                        })));

                        // Clearing the field lets the next grab take a new victim.
                        catchEnemy = null;
                    }
                }), "throw"));

                chara.aimMove.move = false;
            }))));

            AddActionInfo(new ActionInfo("冰冻", 2F, 0, 0, 10, 180, new Condition(() =>
            {
                return (chara.inBaseState || (chara.actionCancel && chara.CheckAniName("Block") && chara.CheckAniName("Atk"))) && eyeCDTimer.canUse;
            }), new EventInfo(new GeneralEvent((e) =>
            {
                chara.info.atkRate = 2;

                eyeCDTimer.Use();

                chara.aniPlayer.Play(chara.ModAniName("Frozen"));
                chara.aniPlayer.speed = chara.info.atkSpeed;

                chara.AddAtkBoxEvent("atk", "ParSys/Strike", new Vector3(3, 3, 0), 0.5f, 0.15f, true);

                chara.specialStatus = CharaCtl.SpecialStatus.Invincible;

                var cirCtl = AfterImageCtl.CreateCircleEffect(chara.transform, Color.red, Color.yellow, 100, 0.05f);

                chara.aniPlayer.AddEvent(new EventInfo(new GeneralEvent((_e) =>
                {
                    chara.specialStatus = CharaCtl.SpecialStatus.Normal;
                    Destroy(cirCtl);
                }), "end"));

                chara.aniPlayer.AddEvent(new EventInfo(new GeneralEvent((_e) =>
                {
                    // With no enemy, the freeze stops here. The aim point is not set and the force
                    // lock is not applied.
                    if (enemy == null)
                    {
                        return;
                    }

                    aimPosition = enemy.transform.position;
                    aimPosition.y = 0;

                    chara.fLockState = true;

                    if (chara != null && enemy != null)
                    {
                        chara.aniPlayer.AddEvent(new EventInfo(new GeneralEvent((__e) =>
                        {
                            Game.PlaySound("IceLight", "wav", 0.2f);

                            // A speed rate of 0 holds the golem's pose for the length of the
                            // laser. The 3 s cleanup task sets it back to 1.
                            chara.aniPlayer.speedRate = 0;

                            // The laser runs from the indicator to the aim point. A character from
                            // another team that it touches takes half the golem's attack (2.5 with
                            // atk 5) and a 5 s Frozen buff.
                            var laserCtl = LaserCtl.Create("IceLaser", "IceLaserPar", chara.indicatorTrs.position, aimPosition, new EventInfo(new GeneralEvent((___e) => 
                            {
                                CharaCtl target = ___e.GetInvokeParams<CharaCtl>(3);
                                Vector3 point = ___e.GetInvokeParams<Vector3>(0);

                                if (target != null && chara != null && target.info.team != chara.info.team)
                                {
                                    EffectCtl.Create(point, "ParSys/Strike", 0).OrderBind(target.order);
                                    float damageValue = chara.info.atk * 0.5f;
                                    target.CreateDamageNumCtl(point, damageValue, 1, "");
                                    target.info.hp -= damageValue;

                                    BuffCtl.Create(target, "Frozen", 1, 5);
                                }
                            }), ""));

                            var eventIns = CircleEventCtl.Create(0.15f, new EventInfo(new GeneralEvent((___e) =>
                            {
                                if (chara == null || enemy == null)
                                {
                                    return;
                                }

                                LaserCtl cont = ___e.GetParams<LaserCtl>(0);
                                // The laser moves toward the aim point saved on the previous tick
                                // before that point is refreshed, so it trails the enemy by one
                                // 0.15 s step.
                                cont.AimPositionLerp(aimPosition);

                                aimPosition = enemy.transform.position;
                                aimPosition.y = 0;
                            }), "", new object[] { laserCtl }));

                            var eventIns2 = CircleEventCtl.Create(0.2f, new EventInfo(new GeneralEvent((___e) => 
                            {
                                LaserCtl cont = ___e.GetParams<LaserCtl>(0);
                                Vector3 pos = cont.aimPosition;

                                // Every 0.2 s an ice pool is dropped just above the ground at the
                                // laser's current end. It gives other teams a shorter 3 s Frozen
                                // buff.
                                pos.y = 0.05f;

                                FluidTriggerCtl.Create("IceSlimeLiquid", pos, 1, new EventInfo(new GeneralEvent((____e) => 
                                {
                                    CharaCtl tar = ____e.GetInvokeParams<CharaCtl>(3);
                                    if (tar != null && chara != null && tar.info.team != chara.info.team)
                                    {
                                        BuffCtl.Create(tar, "Frozen", 1, 3);
                                    }
                                })));
                            }), "", new object[] { laserCtl }));

                            // After 3 s the laser and both repeating loops are destroyed, passed
                            // in as parameters 0 to 2. The golem's force lock and animation speed
                            // are restored only if the golem still exists.
                            GameManager.AddTask(3, new EventInfo(new GeneralEvent((___e) =>
                            {
                                var ins = ___e.GetParams<CircleEventCtl>(0);
                                var ins2 = ___e.GetParams<CircleEventCtl>(1);

                                var insL = ___e.GetParams<LaserCtl>(2);
                                Destroy(insL.gameObject);

                                Destroy(ins);
                                Destroy(ins2);

                                if(chara == null)
                                {
                                    return;
                                }

                                chara.fLockState = false;
                                chara.aniPlayer.speedRate = 1;
                            }), "", new object[] { eventIns, eventIns2, laserCtl }), true);

                        }), "forzen"));
                    }
                }), "find"));

                chara.aimMove.move = false;
            }))));

        }

        protected override void OnHitEvent(EventInfo eventInfo)
        {
            base.OnHitEvent(eventInfo);

            // Counter-grabs are considered only when the golem is grounded and neither controlled
            // nor animation-locked.
            if(chara.inControlState || chara.lockAniPlay || !chara.ground)
            {
                return;
            }

            // The chance is difficultyLevelRate × 0.1 + 0.05, so a rate of 1 gives 15%. It is
            // skipped while a grab or freeze animation is already playing.
            if (GameHelp.RanRate(BattlePanelCtl.difficultyLevelRate * 0.1f + 0.05f) && !chara.CheckAniName("Catch") && !chara.CheckAniName("Frozen"))
            {
                ExecuteAction("抓取", true);
            }
        }

        protected override void OnUpdate()
        {
            // The cooldowns shrink as difficulty rises. At a rate of 0 the shockwave and freeze
            // wait 10 s and the grab 20 s; at a rate of 1 they wait 8.75 s and 18.75 s.
            shackCDTimer.cdTime = (5) * (1 - BattlePanelCtl.difficultyLevelRate * 0.25f) + 5;
            catchCDTimer.cdTime = (5) * (1 - BattlePanelCtl.difficultyLevelRate * 0.25f) + 15;
            eyeCDTimer.cdTime = (5) * (1 - BattlePanelCtl.difficultyLevelRate * 0.25f) + 5;

            shackCDTimer.Renew();
            catchCDTimer.Renew();
            eyeCDTimer.Renew();

            // The timers are updated before the base logic runs, so action conditions checked
            // there see this frame's cooldowns.
            base.OnUpdate();
        }
    }
}
