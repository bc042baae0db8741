/*
 * Runs one character's combat as both an AI-selectable move set and a key-driven player
 * controller. InfoInit sets base stats and builds a shield bar, and ActionInit registers named
 * actions: each pairs an availability condition with an event that plays an animation and hooks
 * animation events, attack boxes, effects and pushes. OnUpdate regenerates and displays the shield
 * and expires the post-block bonus. For a key-controlled character it also maps Down, Jump and
 * weapon keys to those actions by name, according to the worn weapon type and actionIndex.
 * OnHitEvent turns a hit taken while facing the attacker in a Shield or ShieldBreak animation into
 * shield loss, sets the shieldWasHit flags that several actions read for stronger variants, and
 * pauses shield regeneration after every hit from a living attacker. chargeLevel is shared state:
 * "蓄力" and the hold-to-charge attacks raise it, their releases read it, and a weapon swap resets
 * it.
 */
using System.Collections.Generic;
using UnityEngine;



namespace S.AI
{
    /// <summary>
    /// 艾米的AI逻辑
    /// </summary>
    public class Chara : AIMain
    {
        /// <summary>
        /// 正在执行跳跃动作
        /// </summary>
        private bool jumpState = false;

        /// <summary>
        /// 蓄力计时器
        /// </summary>
        private float floatChargeTimer = 0f;

        /// <summary>
        /// 抓取敌人
        /// </summary>
        private CharaCtl catchEnemy = null;

        /// <summary>
        /// 蓄力特效
        /// </summary>
        private EffectCtl chargeEffect = null;

        /// <summary>
        /// 护盾血条控制器
        /// </summary>
        protected ValueBarCtl shieldBarCtl;

        /// <summary>
        /// 在剑击而产生的地面爆炸破坏后是否受到过攻击
        /// </summary>
        private bool shieldWasHitSplitGrd = false;

        /// <summary>
        /// 在空中剑击状态下前往地面这段时间内受到过攻击
        /// </summary>
        private bool shieldWasHitJumpAtk2 = false;

        /// <summary>
        /// 盾击过程中受到过攻击
        /// </summary>
        private bool shieldWasHitShieldBreak = false;

        /// <summary>
        /// 空中盾击过程中受到过攻击
        /// </summary>
        private bool shieldWasHitShieldBreakAir = false;

        /// <summary>
        /// 防御过程中受到过攻击
        /// </summary>
        protected bool shieldWasHit = false;

        /// <summary>
        /// 防御中受到攻击的特效
        /// </summary>
        protected CircleEventCtl shieldWasHitEventCtl;

        /// <summary>
        /// 蓄力等级
        /// </summary>
        private int chargeLevel = 0;

        /// <summary>
        /// 是否锁定护盾回复
        /// </summary>
        private bool lockShieldRecovery = false;

        public Chara()
        {
        }

        /// <summary>
        /// Sets fixed base stats and creates the shield bar. hp and maxHp are assigned together, so
        /// the character starts at full health (60). The bar follows shapeCollider and starts at
        /// alpha 0, so it stays invisible until "盾冲击", "盾防" or a blocked hit sets alpha to 1.
        /// OnUpdate then writes its rate every frame and fades it out again.
        /// </summary>
        protected override void InfoInit()
        {
            base.chara.info.baseAtkSpeed = 1f;
            base.chara.info.baseMovSpeed = 4;
            base.chara.info.converselyTime = 1f;
            base.chara.info.atk = 0;
            base.chara.info.def = 0;
            base.chara.info.hp = base.chara.info.maxHp = 60;
            // This AI owns the bar: OnDeathEvent and OnEnd both destroy its GameObject. It must
            // exist before OnUpdate first runs, because OnUpdate dereferences it without a null
            // check.
            this.shieldBarCtl = ValueBarCtl.Create("ShieldBar");
            this.shieldBarCtl.bindCtl.bind = base.chara.shapeCollider;
            this.shieldBarCtl.alpha = 0f;
            this.shieldBarCtl.Update();
        }

        /// <summary>
        /// On death, plays the break sound at the character's position, runs DeathBreak and then
        /// removes the shield bar, so no orphaned bar stays in the scene.
        /// </summary>
        protected override void OnDeathEvent(EventInfo eventInfo)
        {
            Game.PlaySound("DeathBreak", "wav", base.chara.transform.position, 0.5f, 1.3f);
            DeathBreak();
            GameObject.Destroy(this.shieldBarCtl.gameObject);
        }

        /// <summary>
        /// Ending without dying can happen after the bar was already destroyed or never created, so
        /// the null test guards the Destroy call. Unity's == also reports a destroyed object as
        /// null.
        /// </summary>
        protected override void OnEnd()
        {
            if (this.shieldBarCtl != null)
            {
                GameObject.Destroy(this.shieldBarCtl.gameObject);
            }
        }

        /// <summary>
        /// Registers every action with AddActionInfo. Each entry carries a name, weight, minHeight,
        /// distance range, enemyAngle, a condition and the event that starts it. OnUpdate and this
        /// method refer to actions only by these name strings, so renaming one means changing the
        /// matching ExecuteAction call. Most events end by clearing aimMove.move; only "上X挑斩" can
        /// set it back to true.
        /// </summary>
        protected override void ActionInit()
        {
            // "盾后坠击" releases the charge built by "蓄力". Its condition requires the Charge
            // animation, so it can only follow that action, and it scales every value by
            // chargeLevel (0 to 3).
            AddActionInfo(new ActionInfo(
                    name: "盾后坠击",
                    weight: 1,
                    minHeight: 0,
                    minDistance: 0,
                    maxDistance: 1,
                    enemyAngle: 15,
                    condition: new Condition(() =>
                    {
                        return base.chara.actionCancel && base.chara.CheckAniName("Charge");
                    }),
                    eventInfo: new EventInfo(
                    (e) =>
                    {
                        // Example: at chargeLevel 0 atkRate is 1.5; at level 3 it is 1.5 + 3 * 2.5
                        // = 9.
                        base.chara.info.atkRate = 1.5f + this.chargeLevel * 2.5f;
                        base.chara.aniPlayer.Play(base.chara.ModAniName("SplitGrd"));
                        // Removes the charge glow made by "蓄力". The field is not set to null, but
                        // Unity's == treats the destroyed object as null, so the next "蓄力" builds
                        // a fresh one.
                        if (this.chargeEffect != null)
                        {
                            GameObject.Destroy(this.chargeEffect.gameObject);
                        }
                        // MaintainReactionForce lasts until the animation's "end" event resets
                        // specialStatus to None.
                        base.chara.specialStatus = CharaCtl.SpecialStatus.MaintainReactionForce;
                        base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                        {
                            base.chara.specialStatus = CharaCtl.SpecialStatus.None;
                        }, "end"));
                        // Higher charge plays the slam slower: level 3 gives atkSpeed * 0.7, level
                        // 0 keeps atkSpeed unchanged.
                        base.chara.aniPlayer.speed = base.chara.info.atkSpeed * (1 - this.chargeLevel * 0.1f);
                        base.chara.AddEffectEvent("effect", "ParSys/KnifeLightCrit", 1f);
                        CharaCtl.AtkBoxEventParamsInfo pars = new CharaCtl.AtkBoxEventParamsInfo("ParSys/Strike");
                        // Hit-stop and box lifetime each grow by 0.02 per level, and the upward
                        // part of the force grows by 3. At level 2 this gives sleepTime 0.34,
                        // boxTime 0.29 and force (3, 9, 0).
                        pars.sleepTime = 0.3f + chargeLevel * 0.02f;
                        pars.boxTime = 0.25f + chargeLevel * 0.02f;
                        pars.hitAir = true;
                        pars.force = new Vector3(3, 3 + chargeLevel * 3, 0);
                        pars.forceRate = 0.9f;
                        base.chara.AddAtkBoxEvent(pars);
                        // On the "grd" event the camera shakes, the break sound and effect play,
                        // and chargeLevel and floatChargeTimer return to 0. If the animation is
                        // cut off before "grd", the level carries over to the next charge.
                        base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                        {
                            GameManager.instance.cameraLockCtl.Shock(new Vector3(1, 1, 1) * 0.15f, 0.5f);
                            Game.PlaySound("Break", "wav", base.chara.transform.position, 0.35f, 2f * base.chara.info.atkSpeed);
                            EffectCtl resultEffect = EffectCtl.Create(base.chara.indicatorTrs.position, "ParSys/AtkBreakEffect");
                            resultEffect.BindAniSpeed(base.chara.aniPlayer, float.MaxValue);
                            this.chargeLevel = 0;
                            floatChargeTimer = 0f;
                        }, "grd"));
                        // critEffect spawns the Crit particle at the indicator and slows playback
                        // further. speedRate is 0.4 at level 0 and 0.4 - 3 * 0.055 = 0.235 at
                        // level 3. The level is still nonzero here only if critEffect fires before
                        // "grd".
                        base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                        {
                            var ctl = EffectCtl.Create(base.chara.transform, base.chara.indicatorTrs.localPosition, "ParSys/Crit");
                            GameHelp.SetAbsParent(ctl.transform, base.chara.transform);
                            base.chara.aniPlayer.speedRate = 0.4f - this.chargeLevel * 0.055f;
                        }, name: "critEffect", param: new object[] { this.shieldWasHit }));
                        // Consumes the flag that "蓄力" requires, so another blocked hit is needed
                        // before the character can charge again.
                        this.shieldWasHitSplitGrd = false;
                        base.chara.aimMove.move = false;
                    })
                ));


            // "空中坠击升华" is the empowered dive. It needs both the per-action flag set by a block and
            // the still-running shieldWasHit window. The character must also be airborne and in
            // one of the listed air or attack animations with actionCancel open.
            AddActionInfo(new ActionInfo(
                name: "空中坠击升华",
                weight: 1,
                minHeight: 0.3f,
                minDistance: 0,
                maxDistance: 1,
                enemyAngle: 15,
                condition: new Condition(() =>
                {
                    return this.shieldWasHitJumpAtk2 && this.shieldWasHit && base.chara.actionCancel &&
                    (base.chara.CheckAniName("Atk4") || base.chara.CheckAniName("JumpAtk") || base.chara.CheckAniName("Jump") || base.chara.CheckAniName("JumpShieldAtk")) &&
                    !base.chara.ground;
                }),
                 eventInfo: new EventInfo(
                     (e) =>
                     {
                         base.chara.info.atkRate = 1f;
                         // Zeroing velocity first makes the pushes added at "grd" start from a
                         // standstill instead of adding to the current motion.
                         base.chara.rigidbody.velocity = Vector3.zero;
                         base.chara.aniPlayer.Play(base.chara.ModAniName("JumpAtk2"));
                         // At "grd" the animation freezes at speed 0, and two pushes send the
                         // character down (-16, damp 0.9) and forward (7 * faceRate, damp 0.6).
                         // Playback resumes only in the landing handler below.
                         base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                         {
                             base.chara.aniPlayer.speed = 0;
                             base.chara.CreateNewF(new Vector3(0f, -16f, 0f), damp: 0.9f, bind: false, converselyX: true);
                             base.chara.CreateNewF(new Vector3(base.chara.faceRate * 7f, 0, 0), damp: 0.6f, bind: false, converselyX: true);
                         }, "grd"));

                         base.chara.specialStatus = CharaCtl.SpecialStatus.ReactionForce;

                         // This circle effect is not removed by the "end" event; the landing
                         // handler destroys it.
                         var circleEffect = AfterImageCtl.CreateCircleEffect(base.chara.transform, Color.red, Color.yellow, 100, 0.05f, 0.25f);

                         base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                         {
                             base.chara.specialStatus = CharaCtl.SpecialStatus.None;
                         }, name: "end"));

                         // Clamping keeps the dive readable at extreme attack speeds: atkSpeed 2
                         // plays at 1.5 and atkSpeed 0.3 plays at 0.5.
                         base.chara.aniPlayer.speed = Mathf.Clamp(base.chara.info.atkSpeed, 0.5f, 1.5f);


                         // effectCtl is captured by both the "effect" callback and the landing
                         // handler. It stays null if the character lands before "effect" fires,
                         // hence the null test when destroying it.
                         EffectCtl effectCtl = null;
                         base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                         {
                             effectCtl = base.chara.ExecuteEffectEvent("ParSys/KnifeLight3_2", 1);
                             effectCtl.transform.localScale = Vector3.one * 1.3f;
                         }, name: "effect"));
                         // This box hits while falling. Its controller is kept in colCtl so
                         // landing can remove it and leave only the ground blast active.
                         CharaCtl.AtkBoxEventParamsInfo pars = new CharaCtl.AtkBoxEventParamsInfo("ParSys/Strike");
                         pars.sleepTime = 0.15f;
                         pars.boxTime = 0.20f;
                         pars.hitAir = true;
                         pars.force = new Vector3(3, 4, 0f);
                         pars.forceRate = 0.6f;
                         pars.hitSleepRateSelf = 0.2f;
                         var colCtl = base.chara.AddAtkBoxEvent(pars);
                         pars.actionControlUnLock = false;
                         // Landing callback: it removes the falling effects, shakes the camera
                         // harder (0.25) than the plain dive, restores playback and places a
                         // detached ground blast at the landing point.
                         base.chara.AddJumpGroundEvent(new EventInfo((__e) =>
                         {
                             GameObject.Destroy(circleEffect);

                             // The landing character arrives as invoke parameter 0. It is the same
                             // character as base.chara, and it owns the new blast box.
                             var _chara = __e.GetInvokeParams<CharaCtl>(0);
                             var resultEffect = EffectCtl.Create(base.chara.indicatorTrs.position, "ParSys/AtkBreakEffect2");
                             resultEffect.OrderBind(base.chara.order);
                             resultEffect.BindAniSpeed(base.chara.aniPlayer, float.MaxValue);
                             resultEffect.transform.localScale = Vector3.one;


                             if (effectCtl != null)
                             {
                                 GameObject.Destroy(effectCtl.gameObject);
                             }

                             if (colCtl != null)
                             {
                                 GameObject.Destroy(colCtl.gameObject);
                             }

                             GameManager.instance.cameraLockCtl.Shock(new Vector3(1, 1, 1) * 0.25f, 0.5f);

                             _chara.aniPlayer.speed = Mathf.Clamp(_chara.info.atkSpeed, 0.5f, 1.5f);
                             Game.PlaySound("Break", "wav", _chara.transform.position, 0.35f, 2f * base.chara.info.atkSpeed);
                             // The ground blast deals with atkRate 2, double that of the plain
                             // "空中坠击" blast.
                             _chara.info.atkRate = 2f;
                             CharaCtl.AtkBoxEventParamsInfo pars = new CharaCtl.AtkBoxEventParamsInfo("ParSys/Strike");
                             pars.sleepTime = 0.35f;
                             pars.boxTime = 0.35f;
                             pars.hitAir = true;
                             pars.actionControlUnLock = false;
                             pars.hitSleepRateSelf = 0f;
                             // Each target hit by the blast loses its F entries and is thrown 5
                             // units away from the attacker, with the vertical part replaced by 7.
                             // A target directly to the right gets (5, 7, 0).
                             pars.onAtkEnd = new EventInfo((_e) =>
                             {
                                 var __chara = _e.GetInvokeParams<CharaCtl>(1);
                                 F.RemoveAllF(__chara.transform);
                                 var _v = (__chara.transform.position - base.chara.transform.position).normalized * 5f;
                                 _v.y = 7;
                                 __chara.CreateNewF(_v, damp: 0.9f, bind: false);
                             });
                             // The blast uses size 2 here, against 0.8 for the plain dive. After
                             // reparenting through GameManager.SetObjParent its position is set
                             // again, so it stays at the landing point instead of following the
                             // character.
                             var _atkBoxEventCtl = _chara.AddAtkBoxEvent(_chara.transform.position, 2f, pars);
                             GameManager.SetObjParent(_atkBoxEventCtl.transform, false);
                             _atkBoxEventCtl.transform.position = _chara.transform.position;
                         }));
                         // Consumes the per-action flag, so the empowered dive needs another
                         // blocked hit before it can repeat.
                         this.shieldWasHitJumpAtk2 = false;
                         base.chara.aimMove.move = false;
                     })
                ));

            // "空中坠击" is the ordinary sword dive chosen by OnUpdate when airborne. Excluding
            // JumpAtk2 stops it from restarting itself mid-dive.
            AddActionInfo(new ActionInfo(
                name: "空中坠击",
                weight: 1,
                minHeight: 0.3f,
                minDistance: 0,
                maxDistance: 1,
                enemyAngle: 15,
                condition: new Condition(() =>
                {
                    return base.chara.actionCancel && !base.chara.CheckAniName("JumpAtk2");
                }),
                 eventInfo: new EventInfo(
                     (e) =>
                     {
                         base.chara.info.atkRate = 1f;
                         base.chara.aniPlayer.Play(base.chara.ModAniName("JumpAtk2"));
                         // A small hop (0, 3, 0) before velocity is zeroed gives the wind-up
                         // before the drop.
                         base.chara.CreateNewF(new Vector3(0f, 3f, 0), 0.6f, false, true);
                         base.chara.rigidbody.velocity = Vector3.zero;
                         // At "grd" the animation freezes, velocity is set straight down at 50,
                         // and a forward push is added. lockAniPlay stays true until the landing
                         // handler or the "end" event clears it.
                         base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                         {
                             base.chara.aniPlayer.speed = 0;
                             base.chara.rigidbody.velocity = Vector3.down * 50f;
                             base.chara.CreateNewF(new Vector3(base.chara.faceRate * 7f, 0, 0), damp: 0.6f, bind: false, converselyX: true);
                             base.chara.lockAniPlay = true;
                         }, "grd"));

                         base.chara.specialStatus = CharaCtl.SpecialStatus.ReactionForce;

                         var circleEffect = AfterImageCtl.CreateCircleEffect(base.chara.transform, Color.red, Color.yellow, 100, 0.05f, 0.25f);

                         base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                         {
                             base.chara.specialStatus = CharaCtl.SpecialStatus.None;
                             base.chara.lockAniPlay = false;
                         }, name: "end"));

                         base.chara.aniPlayer.speed = Mathf.Clamp(base.chara.info.atkSpeed, 0.5f, 1.5f);


                         EffectCtl effectCtl = null;
                         base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                         {
                             effectCtl = base.chara.ExecuteEffectEvent("ParSys/KnifeLight3_2", 1);
                             effectCtl.transform.localScale = Vector3.one * 1.1f;
                         }, name: "effect"));
                         CharaCtl.AtkBoxEventParamsInfo pars = new CharaCtl.AtkBoxEventParamsInfo("ParSys/Strike");
                         pars.sleepTime = 0.15f;
                         pars.boxTime = 0.20f;
                         pars.hitAir = true;
                         pars.force = new Vector3(3, 4, 0f);
                         pars.forceRate = 0.6f;
                         pars.hitSleepRateSelf = 0f;
                         // Same falling box as the empowered dive, removed again on landing.
                         var colCtl = base.chara.AddAtkBoxEvent(pars);
                         pars.actionControlUnLock = false;
                         // Landing callback for the plain dive: it stops the character, clears the
                         // animation lock and places a smaller "Mid" break effect slightly above
                         // the indicator. It also adds a size 0.8 blast at atkRate 1 that pops hit
                         // targets to (3 * faceRate, 4, 0).
                         base.chara.AddJumpGroundEvent(new EventInfo((__e) =>
                         {
                             base.chara.rigidbody.velocity = Vector3.zero;

                             GameObject.Destroy(circleEffect);
                             base.chara.lockAniPlay = false;

                             var _chara = __e.GetInvokeParams<CharaCtl>(0);
                             var resultEffect = EffectCtl.Create(base.chara.indicatorTrs.position + new Vector3(0, 0.1f, 0), "ParSys/AtkBreakEffectMid");
                             resultEffect.OrderBind(base.chara.order);
                             resultEffect.transform.localScale = Vector3.one;

                             if (effectCtl != null)
                             {
                                 GameObject.Destroy(effectCtl.gameObject);
                             }

                             if (colCtl != null)
                             {
                                 GameObject.Destroy(colCtl.gameObject);
                             }
                             base.chara.aniPlayer.speed = Mathf.Clamp(base.chara.info.atkSpeed, 0.5f, 1.5f);
                             Game.PlaySound("Break", "wav", _chara.transform.position, 0.15f, 2f * base.chara.info.atkSpeed);
                             _chara.info.atkRate = 1f;
                             CharaCtl.AtkBoxEventParamsInfo pars = new CharaCtl.AtkBoxEventParamsInfo("ParSys/Strike");
                             pars.sleepTime = 0.15f;
                             pars.boxTime = 0.15f;
                             pars.hitAir = true;
                             pars.actionControlUnLock = false;
                             pars.hitSleepRateSelf = 0f;
                             pars.onAtkEnd = new EventInfo((_e) =>
                             {
                                 var __chara = _e.GetInvokeParams<CharaCtl>(1);
                                 F.RemoveAllF(__chara.transform);
                                 Vector3 _v = new Vector3(3 * base.chara.faceRate, 4, 0);
                                 __chara.CreateNewF(_v, damp: 0.9f, bind: false);
                             });
                             var _atkBoxEventCtl = _chara.AddAtkBoxEvent(_chara.transform.position, 0.8f, pars);
                             GameManager.SetObjParent(_atkBoxEventCtl.transform, false);
                             _atkBoxEventCtl.transform.position = _chara.indicatorTrs.position;
                         }));
                         base.chara.aimMove.move = false;
                     })
                ));

            // "空中盾击" is the knife's air attack. It hits with atkRate 1 during a shieldWasHit
            // window and 0.5 otherwise, then spikes each hit target into the ground, where a
            // second blast is triggered.
            AddActionInfo(new ActionInfo(
                name: "空中盾击",
                weight: 1,
                minHeight: 0.5f,
                minDistance: 0,
                maxDistance: 3f,
                enemyAngle: 35,
                condition: new Condition(() =>
                {
                    return base.chara.actionCancel && !base.chara.CheckAniName("JumpShieldAtk");
                }),
                 eventInfo: new EventInfo(
                     (e) =>
                     {
                         base.chara.info.atkRate = this.shieldWasHit ? 1f : 0.5f;
                         base.chara.aniPlayer.Play(base.chara.ModAniName("JumpShieldAtk"));
                         base.chara.aniPlayer.speed = base.chara.info.atkSpeed;
                         base.chara.AddEffectEvent("effect", "ParSys/ShieldBreakEffect");
                         // Two timed pushes move the character: a small rise and advance at
                         // "atkF", then a flat advance at "atkF2".
                         base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                         {
                             base.chara.CreateNewF(new Vector3(1.50f * base.chara.faceRate, 1.5f, 0), damp: 0.9f, bind: false, converselyX: true);
                         }, name: "atkF"));
                         base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                         {
                             base.chara.CreateNewF(new Vector3(2.50f * base.chara.faceRate, 0, 0), damp: 0.6f, bind: false, converselyX: true);
                         }, name: "atkF2"));
                         base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                         {
                             Game.PlaySound("Knife", "wav", base.chara.transform.position, 0.2f, base.chara.info.atkSpeed - 0.5f);
                         }, name: "snd"));

                         CharaCtl.AtkBoxEventParamsInfo pars = new CharaCtl.AtkBoxEventParamsInfo("ParSys/Strike");
                         pars.sleepTime = 0.3f;
                         pars.boxTime = 0.25f;
                         // hitAir is false for the spike box.
                         pars.hitAir = false;
                         // On each hit, the target's F entries and velocity are cleared and it is
                         // driven down and forward at (8 * faceRate, -13). Its existing
                         // falling-ground events are replaced by one that fires when it lands. The
                         // attacker goes through the event's param array, so the inner handler can
                         // read it back with GetParams(0).
                         pars.onAtkEnd = new EventInfo((_e) =>
                         {
                             var _chara = _e.GetInvokeParams<CharaCtl>(1);
                             F.RemoveAllF(_chara.transform);
                             _chara.rigidbody.velocity = Vector3.zero;
                             Vector3 _v = new Vector3(8 * base.chara.faceRate, -13, 0);
                             _chara.CreateNewF(_v, damp: 0.9f, bind: false, converselyX: true);
                             _chara.ClearAllFallingGroundEvent();
                             _chara.AddFallingGroundEvent(new EventInfo((__e) =>
                             {
                                 // chara is the attacker passed in through the param array;
                                 // __chara is the character that just landed.
                                 var chara = __e.GetParams<CharaCtl>(0);
                                 var __chara = __e.GetInvokeParams<CharaCtl>(0);
                                 // The flags are read at landing time, not at attack time.
                                 // shieldWasHitShieldBreakAir was cleared when this action
                                 // started, so the large effect appears only if another block
                                 // happened during the fall and the shieldWasHit window is still
                                 // open.
                                 var resultEffect = EffectCtl.Create(__chara.transform.position, this.shieldWasHit && this.shieldWasHitShieldBreakAir ? "ParSys/AtkBreakEffect" : "ParSys/AtkBreakEffectMid");
                                 resultEffect.OrderBind(__chara.order);
                                 resultEffect.BindAniSpeed(chara.aniPlayer, float.MaxValue);
                                 resultEffect.transform.localScale = Vector3.one * (this.shieldWasHit ? 1.2f : 1f);
                                 // The landing blast uses atkRate 2 and size 1.2 during a
                                 // shieldWasHit window, and 1 and 0.8 otherwise. Both values are
                                 // read from the current flag when the target lands.
                                 chara.info.atkRate = this.shieldWasHit ? 2f : 1f;
                                 CharaCtl.AtkBoxEventParamsInfo _pars = new CharaCtl.AtkBoxEventParamsInfo("ParSys/Strike");
                                 _pars.sleepTime = 0.35f;
                                 _pars.boxTime = 0.15f;
                                 _pars.hitAir = true;
                                 _pars.force = new Vector3(5, 5, 0f);
                                 _pars.forceRate = 0.8f;
                                 _pars.hitSleepRateSelf = 0f;
                                 // Every character the landing blast hits has its falling-ground
                                 // events cleared, so that character's own landing does not start
                                 // another blast.
                                 _pars.onAtkEnd = new EventInfo((___e) =>
                                 {
                                     var ____chara = ___e.GetInvokeParams<CharaCtl>(1);
                                     ____chara.ClearAllFallingGroundEvent();
                                 });
                                 // The landed target is frozen for the blast's sleepTime (0.35),
                                 // matched to the attacker's animation player.
                                 __chara.FLock(chara.aniPlayer, _pars.sleepTime);
                                 var _atkBoxEventCtl = chara.AddAtkBoxEvent(__chara.transform.position, this.shieldWasHit ? 1.2f : 0.8f, _pars);
                                 GameManager.SetObjParent(_atkBoxEventCtl.transform, false);
                                 _atkBoxEventCtl.transform.position = __chara.transform.position;
                             }, param: new object[] { _e.GetParams<CharaCtl>(0) }));
                         }, param: new object[] { base.chara });
                         base.chara.AddAtkBoxEvent(pars);
                         this.shieldWasHitShieldBreakAir = false;
                         base.chara.aimMove.move = false;
                     })
                ));

            // "攻击1" is the first knife strike. During a shieldWasHit window it becomes a critical
            // version: atkRate 1.5 instead of 1, the crit slash effect, and ReactionForce until
            // "end".
            AddActionInfo(new ActionInfo(
                name: "攻击1",
                weight: 5,
                minHeight: 0,
                minDistance: 0,
                maxDistance: 3f,
                enemyAngle: 35,
                condition: new Condition(() =>
                {
                    return base.chara.inBaseState || base.chara.actionCancel;
                }),
                eventInfo: new EventInfo(
                        (e) =>
                        {
                            base.chara.info.atkRate = 1f;
                            if (this.shieldWasHit)
                            {
                                base.chara.info.atkRate *= 1.5f;
                            }
                            base.chara.aniPlayer.Play(base.chara.ModAniName("Atk5"));
                            base.chara.aniPlayer.speed = base.chara.info.atkSpeed;
                            if (this.shieldWasHit)
                            {
                                base.chara.AddEffectEvent("effect", "ParSys/KnifeLightCrit");
                            }
                            else
                            {
                                base.chara.AddEffectEvent("effect", "ParSys/KnifeLight");
                            }
                            base.chara.AddAtkBoxEvent("atk", "ParSys/Light", new Vector3(2, 0, 0), 0.5f, 0.15f, false, 0.1f);
                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                            {
                                base.chara.aniPlayer.Code("fAdd 2 0 0 0.5");
                            }, name: "atkF"));
                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                            {
                                Game.PlaySound("Knife", "wav", base.chara.transform.position, 0.25f, base.chara.info.atkSpeed);
                            }, name: "snd"));
                            // At "aniRate" an AI-controlled character slows to speedRate 0.15 and
                            // a key-controlled one to 0.3. aiControl is read when the event fires,
                            // not when the action starts.
                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                            {
                                var _shieldWasHit = _e.GetParams<bool>(0);
                                if (this.aiControl)
                                {
                                    base.chara.aniPlayer.Code("speedRate 0.15");

                                }
                                else
                                {
                                    base.chara.aniPlayer.Code("speedRate 0.3");
                                }
                            }, name: "aniRate", param: new object[] { this.shieldWasHit }));
                            // ReactionForce and its "end" reset are registered only in the
                            // critical variant, so the normal "攻击1" leaves specialStatus
                            // untouched.
                            if (this.shieldWasHit)
                            {
                                base.chara.specialStatus = CharaCtl.SpecialStatus.ReactionForce;
                                base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                                {
                                    base.chara.specialStatus = CharaCtl.SpecialStatus.None;
                                }, name: "end"));
                            }
                            base.chara.aimMove.move = false;
                        }))
                );
            // "攻击2" needs actionCancel, so it can only follow another action. atkRate 1.25.
            AddActionInfo(new ActionInfo(
                name: "攻击2",
                weight: 5,
                minHeight: 0,
                minDistance: 0,
                maxDistance: 3f,
                enemyAngle: 35,
                condition: new Condition(() =>
                {
                    return base.chara.actionCancel;
                }),
                eventInfo: new EventInfo(
                        (e) =>
                        {
                            base.chara.info.atkRate = 1.25f;
                            base.chara.aniPlayer.Play(base.chara.ModAniName("Atk2"));
                            base.chara.aniPlayer.speed = base.chara.info.atkSpeed;
                            base.chara.AddEffectEvent("effect", "ParSys/KnifeLight");
                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                            {
                                Game.PlaySound("Knife", "wav", base.chara.transform.position, 0.2f, base.chara.info.atkSpeed + 0.1f);
                            }, name: "snd"));
                            base.chara.AddAtkBoxEvent("atk", "ParSys/Light", new Vector3(2f, 4, 0), 0.5f, 0.2f, true, 0.2f);
                            base.chara.aimMove.move = false;
                        }))
                );
            // "攻击3" is the third combo swing. atkRate 1.35 and a sound pitched 0.1 below atkSpeed.
            AddActionInfo(new ActionInfo(
                name: "攻击3",
                weight: 5,
                minHeight: 0,
                minDistance: 0,
                maxDistance: 3f,
                enemyAngle: 35,
                condition: new Condition(() =>
                {
                    return base.chara.actionCancel;
                }),
                eventInfo: new EventInfo(
                        (e) =>
                        {
                            base.chara.info.atkRate = 1.35f;
                            base.chara.aniPlayer.Play(base.chara.ModAniName("Atk3"));
                            base.chara.aniPlayer.speed = base.chara.info.atkSpeed;
                            base.chara.AddEffectEvent("effect", "ParSys/KnifeLight3");
                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                            {
                                Game.PlaySound("Knife", "wav", base.chara.transform.position, 0.3f, base.chara.info.atkSpeed - 0.1f);
                            }, name: "snd"));
                            base.chara.AddAtkBoxEvent("atk", "ParSys/Light", new Vector3(7, 2, 0), 0.65f, 0.3f, true, 0.25f);
                            base.chara.aimMove.move = false;

                        }))
                );
            // "攻击4" allows a maxDistance of 5, against 3 for the earlier strikes. At "atkF" it
            // lunges with a push of 10 * faceRate, and at "speedRate" it slows playback to 0.45.
            AddActionInfo(new ActionInfo(
                name: "攻击4",
                weight: 5,
                minHeight: 0,
                minDistance: 0,
                maxDistance: 5f,
                enemyAngle: 35,
                condition: new Condition(() =>
                {
                    return base.chara.actionCancel;
                }),
                eventInfo: new EventInfo(
                        (e) =>
                        {
                            base.chara.info.atkRate = 1.35f;
                            base.chara.aniPlayer.Play(base.chara.ModAniName("Atk"));
                            base.chara.aniPlayer.speed = base.chara.info.atkSpeed;
                            base.chara.AddEffectEvent("effect", "ParSys/KnifeLight4");
                            base.chara.AddAtkBoxEvent("atk", "ParSys/Light", new Vector3(3, 0, 0), 0.65f, 0.3f, false, 0.25f);
                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                            {
                                Vector3 force = new Vector3(10 * base.chara.faceRate, 0, 0);
                                base.chara.CreateNewF(force, 0.6f, true, true);
                            }, name: "atkF"));
                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                            {
                                Game.PlaySound("Knife", "wav", base.chara.transform.position, 0.2f, base.chara.info.atkSpeed);
                            }, name: "snd"));
                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                            {
                                base.chara.aniPlayer.Code("speedRate 0.45");
                            }, name: "speedRate"));
                            base.chara.aimMove.move = false;
                        }))
                );

            // "破X空斩" is a long dash strike with atkRate 2.5. Its condition allows it from the base
            // state or as a cancel out of Atk6, and minDistance 1 means it is not used
            // point-blank.
            AddActionInfo(new ActionInfo(
                name: "破X空斩",
                weight: 0.5f,
                minHeight: 0,
                minDistance: 1,
                maxDistance: 5f,
                enemyAngle: 35,
                condition: new Condition(() =>
                {
                    return base.chara.inBaseState || (base.chara.CheckAniName("Atk6") && base.chara.actionCancel);
                }),
                eventInfo: new EventInfo(
                        (e) =>
                        {
                            // Clearing fLockState first, so a frozen-force state left from an
                            // earlier hit does not hold back the dash push.
                            base.chara.fLockState = false;
                            base.chara.info.atkRate = 2.5f;
                            base.chara.aniPlayer.Play(base.chara.ModAniName("Atk"));
                            base.chara.aniPlayer.speed = base.chara.info.atkSpeed;
                            base.chara.specialStatus = CharaCtl.SpecialStatus.ReactionForce;
                            var circleEffect = AfterImageCtl.CreateCircleEffect(base.chara.transform, Color.red, Color.yellow, 100, 0.05f, 0.25f);
                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                            {
                                base.chara.specialStatus = CharaCtl.SpecialStatus.None;
                                GameObject.Destroy(circleEffect);
                            }, name: "end"));


                            base.chara.AddEffectEvent("effect", "ParSys/KnifeLightCrit");
                            base.chara.AddAtkBoxEvent("atk", "ParSys/Light", new Vector3(3f, 0, 0), 0.65f, 0.3f, false, 0.65f);
                            // An AI-controlled character aims at its enemy; otherwise the facing
                            // direction is the default. y is zeroed after normalizing, so a target
                            // above shortens the dash. An enemy offset (3, 4, 0) normalizes to
                            // (0.6, 0.8, 0), becomes (0.6, 0, 0) and gives a push of 12 instead of
                            // 20.
                            Vector3 delta = Vector3.right * base.chara.faceRate;
                            if (this.aiControl)
                            {
                                delta = (this.enemy.transform.position - base.chara.transform.position).normalized;
                            }
                            delta.y = 0;
                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                            {
                                var _delta = _e.GetParams<Vector3>(0);
                                // A key-controlled character re-reads its input direction at the
                                // moment of the lunge and falls back to facing when there is no
                                // input. Turning before pushing keeps the sprite facing the dash.
                                if (!this.aiControl)
                                {
                                    _delta = base.chara.GetDirectionBias(true);
                                    if (_delta == Vector3.zero)
                                    {
                                        _delta = Vector3.right * base.chara.faceRate;
                                    }
                                }
                                base.chara.FacingPosition(base.chara.transform.position + _delta);
                                base.chara.CreateNewF(_delta * 20f, 0.6f, true, true);
                                Game.PlaySound("LightShort", "wav", base.chara.transform.position, 0.5f, 1.5f);
                            }, name: "atkF", param: new object[] { delta, this.aiControl }));
                            // Both "speedRate" and "speedRate2" drop playback to 0.15, slowing two
                            // separate parts of the animation.
                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                            {
                                base.chara.aniPlayer.Code("speedRate 0.15");
                            }, name: "speedRate"));

                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                            {
                                base.chara.aniPlayer.Code("speedRate 0.15");
                            }, name: "speedRate2"));
                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                            {
                                var ctl = EffectCtl.Create(base.chara.transform, base.chara.indicatorTrs.localPosition, "ParSys/Crit");
                                GameHelp.SetAbsParent(ctl.transform, base.chara.transform);
                            }, name: "critEffect", param: new object[] { this.shieldWasHit }));
                            base.chara.aimMove.move = false;
                        }))
                );

            // "影袭" is the first dagger action, started from OnUpdate. It may also interrupt a
            // Shield animation, and a hit makes the dash rebound.
            AddActionInfo(new ActionInfo(
                name: "影袭",
                weight: 0,
                minHeight: 0,
                minDistance: 0,
                maxDistance: 4f,
                enemyAngle: 35,
                condition: new Condition(() =>
                {
                    return base.chara.inBaseState || base.chara.actionCancel || base.chara.CheckAniName("Shield");
                }),
                eventInfo: new EventInfo(
                        (e) =>
                        {
                            base.chara.fLockState = false;
                            base.chara.info.atkRate = 1f;
                            base.chara.aniPlayer.Play(base.chara.ModAniName("Atk"));
                            base.chara.aniPlayer.speed = base.chara.info.atkSpeed;
                            base.chara.specialStatus = CharaCtl.SpecialStatus.ReactionForce;
                            var circleEffect = AfterImageCtl.CreateCircleEffect(base.chara.transform, Color.black, new Color(1, 0, 1, 1), 100, 0.05f, 0.25f);
                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                            {
                                base.chara.specialStatus = CharaCtl.SpecialStatus.None;
                                GameObject.Destroy(circleEffect);
                            }, name: "end"));


                            base.chara.AddEffectEvent("effect", "ParSys/KnifeLight4");
                            CharaCtl.AtkBoxEventParamsInfo pars = new CharaCtl.AtkBoxEventParamsInfo("ParSys/Light");
                            pars.sleepTime = 0.15f;
                            pars.boxTime = 0.15f;
                            pars.hitAir = false;
                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                            {
                                Game.PlaySound("Knife", "wav", base.chara.transform.position, 0.25f, base.chara.info.atkSpeed - 0.15f);
                            }, name: "snd"));
                            base.chara.AddAtkBoxEvent(pars);
                            pars.onAtkEnd = new EventInfo((_e) =>
                            {
                                var __chara = _e.GetInvokeParams<CharaCtl>(1);
                                F.RemoveAllF(__chara.transform);
                                base.chara.actionCancel = true;
                                if (!__chara.ground)
                                {
                                    __chara.CreateNewF(new Vector3(base.chara.faceRate * 2f, 2f, 0), 0.9f, false, true);
                                    __chara.FLock(base.chara.aniPlayer, pars.sleepTime);
                                }
                                foreach (var item in F.GetFList(base.chara.gameObject))
                                {
                                    item.f *= -0.3f;
                                    item.damp *= 0.35f;
                                }
                            });
                            Vector3 delta = Vector3.right * base.chara.faceRate;
                            delta.y = 0;
                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                            {
                                var _delta = _e.GetParams<Vector3>(0);
                                // Uses the input direction read when "atkF" fires, with facing as
                                // the fallback for no input. The dash push is 10 with damp 0.8.
                                _delta = base.chara.GetDirectionBias(true);
                                if (_delta == Vector3.zero)
                                {
                                    _delta = Vector3.right * base.chara.faceRate;
                                }
                                base.chara.FacingPosition(base.chara.transform.position + _delta);
                                base.chara.CreateNewF(_delta * 10f, 0.8f, false, true);
                                
                            }, name: "atkF", param: new object[] { delta }));

                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                            {
                                // "atkF2" reads delta, the facing captured when the action
                                // started, not the live input. It replaces all F entries with a
                                // short push of 3 and halves speedRate.
                                var _delta = _e.GetParams<Vector3>(0);
                                F.RemoveAllF(base.chara.transform);
                                base.chara.CreateNewF(_delta * 3f, 0.4f, false, true);
                                base.chara.aniPlayer.speedRate = 0.5f;
                                EffectCtl.Create(base.chara.transform.position, "ParSys/DustSmall");
                            }, name: "atkF2", param: new object[] { delta }));
                            base.chara.aimMove.move = false;
                        }))
                );

            // "流影刃" is a two-slash dagger move. Each slash has its own box, told apart by the tags
            // "atk1" and "atk2", and the second has longer hit-stop (0.2) and more force (2, 2,
            // 0).
            AddActionInfo(new ActionInfo(
                name: "流影刃",
                weight: 0,
                minHeight: 0,
                minDistance: 0,
                maxDistance: 4f,
                enemyAngle: 35,
                condition: new Condition(() =>
                {
                    return base.chara.inBaseState || base.chara.actionCancel || base.chara.CheckAniName("Shield");
                }),
                eventInfo: new EventInfo(
                        (e) =>
                        {
                            base.chara.fLockState = false;
                            base.chara.info.atkRate = 1.20f;
                            base.chara.aniPlayer.Play(base.chara.ModAniName("Atk2"));
                            base.chara.aniPlayer.speed = base.chara.info.atkSpeed;
                            base.chara.specialStatus = CharaCtl.SpecialStatus.ReactionForce;
                            var circleEffect = AfterImageCtl.CreateCircleEffect(base.chara.transform, Color.black, new Color(1, 0, 1, 1), 100, 0.05f, 0.25f);
                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                            {
                                base.chara.specialStatus = CharaCtl.SpecialStatus.None;
                                GameObject.Destroy(circleEffect);
                            }, name: "end"));


                            base.chara.AddEffectEvent("effect1", "ParSys/KnifeLight4");
                            base.chara.AddEffectEvent("effect2", "ParSys/KnifeLight4");

                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                            {
                                Game.PlaySound("Knife", "wav", base.chara.transform.position, 0.25f, base.chara.info.atkSpeed + 0.35f);
                            }, name: "snd"));
                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                            {
                                Game.PlaySound("Knife", "wav", base.chara.transform.position, 0.25f, base.chara.info.atkSpeed + 0.25f);
                            }, name: "snd2"));
                            CharaCtl.AtkBoxEventParamsInfo pars = new CharaCtl.AtkBoxEventParamsInfo("ParSys/Light");
                            pars.tag = "atk1";
                            pars.sleepTime = 0.15f;
                            pars.boxTime = 0.15f;
                            pars.hitAir = true;
                            pars.force = new Vector3(1, 2, 0);
                            pars.forceRate = 0.5f;
                            base.chara.AddAtkBoxEvent(pars);

                            pars = new CharaCtl.AtkBoxEventParamsInfo("ParSys/Light");
                            pars.tag = "atk2";
                            pars.sleepTime = 0.2f;
                            pars.boxTime = 0.2f;
                            pars.hitAir = true;
                            pars.force = new Vector3(2, 2, 0);
                            pars.forceRate = 0.5f;
                            base.chara.AddAtkBoxEvent(pars);
                            base.chara.aimMove.move = false;
                        }))
                );

            // "胧斩" is a dagger slash that, on hitting, applies Bleedy and hides the attacker.
            // After 0.2 s the attacker reappears just behind the target.
            AddActionInfo(new ActionInfo(
                name: "胧斩",
                weight: 0,
                minHeight: 0,
                minDistance: 0,
                maxDistance: 4f,
                enemyAngle: 35,
                condition: new Condition(() =>
                {
                    return base.chara.inBaseState || base.chara.actionCancel || base.chara.CheckAniName("Shield");
                }),
                eventInfo: new EventInfo(
                        (e) =>
                        {
                            base.chara.fLockState = false;
                            base.chara.info.atkRate = 1.5f;
                            base.chara.aniPlayer.Play(base.chara.ModAniName("Atk3"));
                            base.chara.aniPlayer.speed = base.chara.info.atkSpeed;
                            base.chara.specialStatus = CharaCtl.SpecialStatus.ReactionForce;
                            var circleEffect = AfterImageCtl.CreateCircleEffect(base.chara.transform, Color.black, new Color(1, 0, 1, 1), 100, 0.05f, 0.25f);
                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                            {
                                base.chara.specialStatus = CharaCtl.SpecialStatus.None;
                                GameObject.Destroy(circleEffect);
                            }, name: "end"));


                            base.chara.AddEffectEvent("effect", "ParSys/KnifeLight6");

                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                            {
                                Game.PlaySound("Knife", "wav", base.chara.transform.position, 0.25f, base.chara.info.atkSpeed + 0.25f);
                            }, name: "snd"));
                            CharaCtl.AtkBoxEventParamsInfo pars = new CharaCtl.AtkBoxEventParamsInfo("ParSys/Light");
                            pars.sleepTime = 0.5f;
                            pars.boxTime = 0.05f;
                            pars.hitAir = true;
                            pars.force = new Vector3(1, 3, 0);
                            pars.forceRate = 0.5f;
                            // The box controller goes into the hit handler's param array so the
                            // handler can destroy it on the first hit; further targets are then
                            // not struck.
                            var _atkBoxEventCtl = base.chara.AddAtkBoxEvent(pars);
                            pars.onAtkEnd = new EventInfo((__e) =>
                            {
                                // Target position minus 0.7 along the target's own facing is the
                                // spot behind it. Example: a target at (4, 0.5, 0) facing right
                                // gives (3.3, 0, 0) once y is zeroed.
                                var _chara = __e.GetInvokeParams<CharaCtl>(1);
                                BuffCtl.Create(_chara, "Bleedy", 1, 5f);
                                var atkBoxEventCtl = __e.GetParams<ColliderCtl>(0);
                                if (atkBoxEventCtl != null)
                                {
                                    GameObject.Destroy(atkBoxEventCtl.gameObject);
                                }
                                if (base.chara != null) 
                                {
                                    Vector3 _deltaP = _chara.transform.position - _chara.faceRate * Vector3.right * 0.7f;

                                    // The attacker stops its animation and deactivates its
                                    // GameObject until the 0.2 s task runs.
                                    base.chara.aniPlayer.speed = 0;
                                    base.chara.gameObject.SetActive(false);
                                    EffectCtl.Create(base.chara.transform.position, "ParSys/DustSmall");
                                    _deltaP.y = 0;
                                    GameManager.AddTask(0.2f, new EventInfo((___e) =>
                                    {
                                        // The character can be destroyed during the 0.2 s delay,
                                        // so the task tests it again before moving and
                                        // reactivating it. Unity's == reports destroyed objects as
                                        // null.
                                        if (base.chara != null)
                                        {
                                            base.chara.FacingPosition(base.chara.transform.position);
                                            base.chara.transform.position = ___e.GetParams<Vector3>(0);
                                            base.chara.gameObject.SetActive(true);
                                            EffectCtl.Create(base.chara.transform.position, "ParSys/DustDisappear");
                                            base.chara.aniPlayer.speed = 1;
                                        }
                                    }, param: new object[] { _deltaP }), true);
                                }
                            }, param: new object[] { _atkBoxEventCtl });
                            base.chara.aimMove.move = false;
                        }))
                );

            // "霞斩" is a two-hit dagger move with boxes tagged "atk1" and "atk2". It lifts more
            // than "流影刃", with forces (1, 5) and (1, 4) at forceRate 0.8.
            AddActionInfo(new ActionInfo(
                name: "霞斩",
                weight: 0,
                minHeight: 0,
                minDistance: 0,
                maxDistance: 4f,
                enemyAngle: 35,
                condition: new Condition(() =>
                {
                    return base.chara.inBaseState || base.chara.actionCancel || base.chara.CheckAniName("Shield");
                }),
                eventInfo: new EventInfo(
                        (e) =>
                        {
                            base.chara.fLockState = false;
                            base.chara.info.atkRate = 1f;
                            base.chara.aniPlayer.Play(base.chara.ModAniName("Atk5"));
                            base.chara.aniPlayer.speed = base.chara.info.atkSpeed;
                            base.chara.specialStatus = CharaCtl.SpecialStatus.ReactionForce;
                            var circleEffect = AfterImageCtl.CreateCircleEffect(base.chara.transform, Color.black, new Color(1, 0, 1, 1), 100, 0.05f, 0.25f);
                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                            {
                                base.chara.specialStatus = CharaCtl.SpecialStatus.None;
                                GameObject.Destroy(circleEffect);
                            }, name: "end"));


                            base.chara.AddEffectEvent("effect1", "ParSys/KnifeLight7");
                            base.chara.AddEffectEvent("effect2", "ParSys/KnifeLight7");

                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                            {
                                Game.PlaySound("DaggerDbAtk", "wav", base.chara.transform.position, 0.25f, base.chara.info.atkSpeed + 0.35f);
                            }, name: "snd"));
                            CharaCtl.AtkBoxEventParamsInfo pars = new CharaCtl.AtkBoxEventParamsInfo("ParSys/Light");
                            pars.tag = "atk1";
                            pars.sleepTime = 0.15f;
                            pars.boxTime = 0.15f;
                            pars.hitAir = true;
                            pars.force = new Vector3(1, 5, 0);
                            pars.forceRate = 0.8f;
                            base.chara.AddAtkBoxEvent(pars);

                            pars = new CharaCtl.AtkBoxEventParamsInfo("ParSys/Light");
                            pars.tag = "atk2";
                            pars.sleepTime = 0.2f;
                            pars.boxTime = 0.2f;
                            pars.hitAir = true;
                            pars.force = new Vector3(1, 4, 0);
                            pars.forceRate = 0.8f;
                            base.chara.AddAtkBoxEvent(pars);
                            base.chara.aimMove.move = false;
                        }))
                );

            // "天魔脚" is the dagger's air attack: a diving kick whose box lasts until a hit, the
            // "idle" event or landing removes it. A hit turns the kick into a second, rising
            // strike.
            AddActionInfo(new ActionInfo(
                name: "天魔脚",
                weight: 0,
                minHeight: 0,
                minDistance: 0,
                maxDistance: 4f,
                enemyAngle: 35,
                condition: new Condition(() =>
                {
                    return base.chara.actionCancel && !base.chara.CheckAniName("JumpAtk");
                }),
                eventInfo: new EventInfo(
                        (e) =>
                        {
                            base.chara.fLockState = false;
                            base.chara.info.atkRate = 1f;
                            base.chara.aniPlayer.Play(base.chara.ModAniName("JumpAtk"));
                            base.chara.aniPlayer.speed = base.chara.info.atkSpeed;

                            base.chara.AddEffectEvent("effect1", "ParSys/KnifeLight3");
                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                              {
                                  Game.PlaySound("QuickFly", "wav", base.chara.transform.position, 0.25f, base.chara.info.atkSpeed - 0.2f);
                              }, name: "snd"));
                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                            {
                                Game.PlaySound("Knife", "wav", base.chara.transform.position, 0.25f, base.chara.info.atkSpeed + 0.15f);
                            }, name: "snd2"));
                            // At "down" the animation freezes while the character drops at 20 with
                            // a forward push of 10 * faceRate.
                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                            {
                                base.chara.aniPlayer.speed = 0;
                                base.chara.rigidbody.velocity = Vector3.down * 20f;
                                base.chara.CreateNewF(new Vector3(10 * base.chara.faceRate, 0, 0), 0.9f, true, true);
                            }, name: "down"));
                            CharaCtl.AtkBoxEventParamsInfo pars = new CharaCtl.AtkBoxEventParamsInfo("ParSys/Strike");
                            pars.tag = "atk1";
                            pars.sleepTime = 0.25f;
                            // boxTime 100 makes the box last for the whole dive. It is removed by
                            // the first hit, the "idle" event or landing, whichever happens first.
                            pars.boxTime = 100f;
                            pars.hitAir = true;
                            pars.force = new Vector3(-1, 5, 0);
                            pars.forceRate = 0.8f;
                            var atkbox = base.chara.AddAtkBoxEvent(pars);

                            base.chara.specialStatus = CharaCtl.SpecialStatus.ReactionForce;
                            var circleEffect = AfterImageCtl.CreateCircleEffect(base.chara.transform, Color.black, new Color(1, 0, 1, 1), 100, 0.05f, 0.25f);

                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                            {
                                base.chara.specialStatus = CharaCtl.SpecialStatus.None;
                                GameObject.Destroy(circleEffect);
                            }, name: "end", param: new object[] { atkbox }));


                            // First-hit handler. Receiving pars and atkbox through its param array
                            // lets it null pars.onAtkEnd and destroy the box, so it runs once. It
                            // clears the landing events so the no-hit landing branch below is
                            // skipped. It also clears all animation events, replays JumpAtk from
                            // "next" to "end", and sets up a fresh ReactionForce and circle
                            // effect, because the old "end" hook was cleared with the other
                            // events.
                            pars.onAtkEnd = new EventInfo((__e) =>
                            {
                                base.chara.rigidbody.velocity = Vector3.zero;
                                var _atkBoxEventCtl = __e.GetParams<ColliderCtl>(1);
                                if (_atkBoxEventCtl != null)
                                {
                                    GameObject.Destroy(_atkBoxEventCtl.gameObject);
                                }
                                __e.GetParams<CharaCtl.AtkBoxEventParamsInfo>(0).onAtkEnd = null;
                                base.chara.aniPlayer.speed = 1;
                                F.RemoveAllF(base.chara.transform);
                                base.chara.ClearAllJumpGroundEvent();
                                base.chara.aniPlayer.ClearAllEvent();
                                base.chara.CheckUnAniCirclePlay("JumpAtk", "next", "end");
                                base.chara.specialStatus = CharaCtl.SpecialStatus.ReactionForce;
                                GameObject.Destroy(circleEffect);

                                // circleEffect is a captured variable, so reassigning it lets the
                                // new "end" hook destroy this new effect rather than the one
                                // already destroyed.
                                circleEffect = AfterImageCtl.CreateCircleEffect(base.chara.transform, Color.black, new Color(1, 0, 1, 1), 100, 0.05f, 0.25f);
                                base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                                {
                                    base.chara.specialStatus = CharaCtl.SpecialStatus.None;
                                    GameObject.Destroy(circleEffect);
                                }, name: "end"));

                                // A back-and-up hop (-2, 2) separates the attacker from the target
                                // before the second box, tagged "atk2", becomes active.
                                base.chara.CreateNewF(new Vector3(-2, 2, 0f), 0.6f, true, true);
                                CharaCtl.AtkBoxEventParamsInfo _pars = new CharaCtl.AtkBoxEventParamsInfo("ParSys/Light");
                                _pars.tag = "atk2";
                                _pars.sleepTime = 0.2f;
                                _pars.boxTime = 0.2f;
                                _pars.hitAir = true;
                                _pars.force = new Vector3(1, 5, 0);
                                _pars.forceRate = 0.9f;
                                // The second box's handler removes itself through its own param
                                // array, so the (0, 4) lift is applied once even if several
                                // targets are struck.
                                _pars.onAtkEnd = new EventInfo((___e) =>
                                {
                                    ___e.GetParams<CharaCtl.AtkBoxEventParamsInfo>(0).onAtkEnd = null;
                                    if (base.chara != null) 
                                    {
                                        base.chara.CreateNewF(new Vector3(0, 4, 0f), 0.5f, true, true);
                                    }
                                }, param: new object[] { _pars });
                                base.chara.AddAtkBoxEvent(_pars);

                                base.chara.AddEffectEvent("effect2", "ParSys/KnifeLight8");
                            }, param: new object[] { pars, atkbox });
                            // If the dive reaches "idle" without hitting or landing, the box is
                            // destroyed and the character goes back to Idle.
                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                            {
                                var _atkBoxEventCtl = _e.GetParams<ColliderCtl>(0);
                                if (_atkBoxEventCtl != null)
                                {
                                    GameObject.Destroy(_atkBoxEventCtl.gameObject);
                                }
                                base.chara.aniPlayer.Play(base.chara.ModAniName("Idle"));
                            }, name: "idle", param: new object[] { atkbox }));
                            // Landing without a hit: if JumpAtk is still playing, playback
                            // resumes, "grd" spawns dust, and a push (4, 0, 0) with converselyX
                            // true is added. The box is destroyed in every case.
                            base.chara.AddJumpGroundEvent(new EventInfo((_e) =>
                            {
                                if (base.chara.CheckAniName("JumpAtk"))
                                {
                                    F.RemoveAllF(base.chara.transform);
                                    base.chara.aniPlayer.speed = base.chara.info.atkSpeed;
                                    base.chara.aniPlayer.AddEvent(new EventInfo((__e) =>
                                    {
                                        EffectCtl.Create(base.chara.transform.position, "ParSys/DustSmall");
                                    }, "grd"));
                                    base.chara.CreateNewF(new Vector3(4f, 0, 0), 0.3f, true, true);
                                }
                                var atkBoxEventCtl = _e.GetParams<ColliderCtl>(0);
                                if (atkBoxEventCtl != null)
                                {
                                    GameObject.Destroy(atkBoxEventCtl.gameObject);
                                }
                            }, param: new object[] { atkbox }));
                            base.chara.aimMove.move = false;
                        }))
                );

            // "突进斩" is a dash slash that can cancel out of jumping and several attack animations.
            // A hit shortens the dash by scaling the attacker's F entries.
            AddActionInfo(new ActionInfo(
                name: "突进斩",
                weight: 1,
                minHeight: 0,
                minDistance: 0,
                maxDistance: 4f,
                enemyAngle: 35,
                condition: new Condition(() =>
                {
                    // The base state always qualifies. From any of the six listed animations,
                    // actionCancel must also be open.
                    return base.chara.inBaseState || ((base.chara.CheckAniName("Jump") || base.chara.CheckAniName("Atk4") || base.chara.CheckAniName("JumpAtk") ||
                        base.chara.CheckAniName("Atk3") || base.chara.CheckAniName("Atk2") || base.chara.CheckAniName("Atk5")) && base.chara.actionCancel);
                }),
                eventInfo: new EventInfo(
                        (e) =>
                        {
                            base.chara.fLockState = false;
                            base.chara.info.atkRate = 1.2f;
                            base.chara.aniPlayer.Play(base.chara.ModAniName("Dart"));
                            base.chara.aniPlayer.speed = base.chara.info.atkSpeed;
                            base.chara.specialStatus = CharaCtl.SpecialStatus.ReactionForce;
                            var circleEffect = AfterImageCtl.CreateCircleEffect(base.chara.transform, Color.red, Color.yellow, 100, 0.05f, 0.25f);
                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                            {
                                base.chara.specialStatus = CharaCtl.SpecialStatus.None;
                                GameObject.Destroy(circleEffect);
                            }, name: "end"));


                            base.chara.AddEffectEvent("effect", "ParSys/KnifeLight4");
                            CharaCtl.AtkBoxEventParamsInfo pars = new CharaCtl.AtkBoxEventParamsInfo("ParSys/Light");
                            pars.sleepTime = 0.15f;
                            pars.boxTime = 0.15f;
                            pars.hitAir = false;
                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                            {
                                Game.PlaySound("Knife", "wav", base.chara.transform.position, 0.25f, base.chara.info.atkSpeed - 0.15f);
                            }, name: "snd"));
                            base.chara.AddAtkBoxEvent(pars);
                            pars.onAtkEnd = new EventInfo((_e) =>
                            {
                                // An airborne target is popped up and frozen for sleepTime. Each
                                // of the attacker's F entries is scaled by 0.7, so a dash push of
                                // 13 drops to 9.1 after the hit.
                                var __chara = _e.GetInvokeParams<CharaCtl>(1);
                                F.RemoveAllF(__chara.transform);
                                if (!__chara.ground)
                                {
                                    __chara.CreateNewF(new Vector3(base.chara.faceRate * 2f, 2f, 0), 0.9f, false, true);
                                    __chara.FLock(base.chara.aniPlayer, pars.sleepTime);
                                }
                                foreach (var item in F.GetFList(base.chara.gameObject))
                                {
                                    item.f *= 0.7f;
                                }
                            });
                            Vector3 delta = Vector3.right * base.chara.faceRate;
                            delta.y = 0;
                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                            {
                                var _delta = _e.GetParams<Vector3>(0);
                                _delta = base.chara.GetDirectionBias(true);
                                if (_delta == Vector3.zero)
                                {
                                    _delta = Vector3.right * base.chara.faceRate;
                                }
                                base.chara.FacingPosition(base.chara.transform.position + _delta);
                                // The dash strength is 13, between "影袭" (10) and "破X空斩" (20).
                                base.chara.CreateNewF(_delta * 13f, 0.6f, true, true);
                            }, name: "atkF", param: new object[] { delta }));
                            base.chara.aimMove.move = false;
                        }))
                );

            // "抓取" grabs one enemy into the left hand at "catch" and throws it at "throw". The
            // thrown body damages its own teammates it touches and takes 50 damage when it lands.
            AddActionInfo(new ActionInfo(
                name: "抓取",
                weight: 0,
                minHeight: 0,
                minDistance: 0,
                maxDistance: 2,
                enemyAngle: 35,
                condition: new Condition(() =>
                {
                    return (base.chara.CheckAniName("Atk") || base.chara.CheckAniName("Atk2") || base.chara.CheckAniName("Atk5")) && base.chara.actionCancel ||
                    base.chara.inBaseState;
                }),
                eventInfo: new EventInfo(
                        (e) =>
                        {
                            base.chara.info.atkRate = 1f;
                            // The only Play call here that does not pass through ModAniName, so
                            // the same clip is used whatever weapon prefix is set.
                            base.chara.aniPlayer.Play("ThrowChara");
                            base.chara.aniPlayer.speed = base.chara.info.atkSpeed;
                            base.chara.specialStatus = CharaCtl.SpecialStatus.MaintainReactionForce;
                            var circleEffect = AfterImageCtl.CreateCircleEffect(base.chara.transform, Color.blue, Color.green, 100, 0.05f, 0.25f);
                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                            {
                                base.chara.specialStatus = CharaCtl.SpecialStatus.None;
                                GameObject.Destroy(circleEffect);
                            }, name: "end"));

                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                            {
                                // The grab area is a collider of size 0.5 that appears 0.3 s after
                                // "catch" and follows the character. Invoke parameters 0, 2 and 3
                                // carry the entry point, the collider itself and the character
                                // that entered.
                                ColliderCtl.Create(base.chara.indicatorTrs.position, 0.50f,delay:0.3f, exFunc: new EventInfo((__e) =>
                                {
                                    // Only one character can be held; while catchEnemy is set,
                                    // further entries are ignored.
                                    if (this.catchEnemy != null)
                                    {
                                        return;
                                    }
                                    var invokeCharaCtl = base.chara;
                                    var enterPos = __e.GetInvokeParams<Vector3>(0);
                                    var _chara = __e.GetInvokeParams<CharaCtl>(3);
                                    var _atkBoxEventCtl = __e.GetInvokeParams<ColliderCtl>(2);
                                    // Only a character on another team is grabbed; teammates pass
                                    // through the grab area.
                                    if (_chara != null && invokeCharaCtl != null && _chara.info.team != invokeCharaCtl.info.team)
                                    {
                                        // The grabbed enemy is frozen in its hit pose, its F
                                        // entries cleared and its movement stopped. Making its
                                        // collider a trigger and turning off gravity keeps it from
                                        // colliding with or falling out of the hand.
                                        _chara.aniPlayer.PlayWithTag(_chara.ModAniName("Hit"), "sleep");
                                        _chara.lockAniPlay = true;
                                        F.RemoveAllF(_chara.transform);
                                        _chara.fLockState = true;
                                        _chara.specialStatus = CharaCtl.SpecialStatus.ReactionForce;
                                        _chara.aimMove.move = false;

                                        // Parenting to the Hand1 render and offsetting by the
                                        // negated indicator position puts the enemy's indicator
                                        // point on the hand, so it moves with the animation.
                                        _chara.transform.parent = invokeCharaCtl.GetPart("Hand1").render.transform;
                                        _chara.transform.localPosition = -_chara.indicatorTrs.localPosition;
                                        _chara.rigidCollider.isTrigger = true;
                                        _chara.rigidbody.useGravity = false;
                                        catchEnemy = _chara;
                                        // Destroying the grab area right away keeps a second enemy
                                        // from being checked during the same window.
                                        GameObject.Destroy(_atkBoxEventCtl.gameObject);
                                    }
                                }), attachTransform: base.chara.transform);
                            }, name: "catch"));
                            // At "check", an empty grab ends the move by playing Idle.
                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                            {
                                if (catchEnemy == null) 
                                {
                                    base.chara.aniPlayer.Play(base.chara.ModAniName("Idle"));
                                }
                            }, name: "check"));
                            // At "throw", the held enemy is returned to the object root, its locks
                            // are released and physics are restored. It is then thrown forward and
                            // up at (15 * faceRate, 5).
                            base.chara.aniPlayer.AddEvent(new EventInfo((__e) =>
                            {
                                if (catchEnemy != null)
                                {
                                    catchEnemy.transform.parent = GameManager.objRoot;
                                    catchEnemy.lockAniPlay = false;
                                    catchEnemy.fLockState = false;
                                    catchEnemy.hitState = true;
                                    catchEnemy.PlayHitAir();
                                    catchEnemy.rigidCollider.isTrigger = false;
                                    catchEnemy.rigidbody.useGravity = true;
                                    catchEnemy.CreateNewF(new Vector3(base.chara.faceRate * 15, 5, 0), 0.8f, false, true);
                                    // A collider sized to the thrown body's shape follows it. Here
                                    // invoke parameter 3 is the character touched and the param
                                    // array holds the thrown one.
                                    ColliderCtl.Create(catchEnemy.shapeCollider.bounds.center, catchEnemy.shapeCollider.transform.localScale, new EventInfo((___e) =>
                                      {
                                          var _enterPos = ___e.GetInvokeParams<Vector3>(0);
                                          var invokeCharaCtl = ___e.GetInvokeParams<CharaCtl>(3);
                                          var _chara = ___e.GetParams<CharaCtl>(0);
                                          if (invokeCharaCtl != null && _chara != null)
                                          {
                                              // Only teammates of the thrown enemy, never the
                                              // thrown enemy itself, take the 30 damage. They are
                                              // knocked away from it with y forced to 10, and both
                                              // enter hit state.
                                              if (invokeCharaCtl.info.team == _chara.info.team && _chara != invokeCharaCtl)
                                              {
                                                  var _atkBoxEventCtl = ___e.GetInvokeParams<ColliderCtl>(2);
                                                  EffectCtl.Create(_enterPos, "ParSys/Strike").OrderBind(invokeCharaCtl.order);
                                                  invokeCharaCtl.CreateDamageNumCtl(_enterPos, 30, 1, "");
                                                  invokeCharaCtl.info.hp -= 30f;
                                                  Vector3 delta = _chara.GetLocalDeltaVector(invokeCharaCtl).normalized;
                                                  delta.y = 10;
                                                  invokeCharaCtl.CreateNewF(delta, 0.5f, false, true);
                                                  invokeCharaCtl.ToHitState(0.2f);
                                                  _chara.ToHitState(0.15f);
                                                  _atkBoxEventCtl.SetSleepTime(0.15f);
                                              }
                                          }
                                      }, param: new object[] { catchEnemy }), attachTransform: catchEnemy.transform);
                                    // When the thrown enemy lands, it takes 50 damage, gets a
                                    // small break effect and loses its F entries, and its
                                    // specialStatus goes back to None.
                                    catchEnemy.AddJumpGroundEvent(new EventInfo((___e) =>
                                    {
                                        var _chara = ___e.GetInvokeParams<CharaCtl>(0);
                                        var resultEffect = EffectCtl.Create(_chara.transform.position + Vector3.up * 0.1f, "ParSys/AtkBreakEffect2");
                                        resultEffect.OrderBind(_chara.order);
                                        resultEffect.transform.localScale = Vector3.one * 0.3f;
                                        _chara.CreateDamageNumCtl(_chara.transform.position, 50, 1, "");
                                        _chara.info.hp -= 50;

                                        F.RemoveAllF(_chara.transform);
                                        _chara.specialStatus = CharaCtl.SpecialStatus.None;
                                    }));
                                    // Clearing the hold lets the next "抓取" catch again.
                                    catchEnemy = null;
                                }
                            }, name: "throw"));
                            base.chara.aimMove.move = false;
                        }))
                );

            // "上挑斩" is a hold-to-charge rising slash, the second sword ground action. It plays Atk
            // and freezes at "charge". Then a CircleEventCtl runs a callback every 0.1: while the
            // triggering key stays held, charge builds; once the key is released, the slash fires
            // and the ticking stops.
            AddActionInfo(new ActionInfo(
                name: "上挑斩",
                weight: 0,
                minHeight: 0,
                minDistance: 0,
                maxDistance: 3,
                enemyAngle: 35,
                condition: new Condition(() =>
                {
                    return base.chara.CheckAniName("Shield") || base.chara.actionCancel || base.chara.inBaseState;
                }),
                eventInfo: new EventInfo(
                        (e) =>
                        {
                            // The key that started the action is passed into the "charge" event's
                            // param array. The tick reads it back through e3.parent, so releasing
                            // that same key triggers the slash.
                            KeyEnum _key = e.GetInvokeParams<KeyEnum>(0);
                            base.chara.info.atkRate = 1f;
                            base.chara.aniPlayer.Play(base.chara.ModAniName("Atk"));
                            base.chara.aniPlayer.speed = base.chara.info.atkSpeed;
                            base.chara.aniPlayer.AddEvent(new EventInfo((e2) =>
                              {
                                  base.chara.aniPlayer.speed = 0;
                                  CircleEventCtl.Create(0.1f, new EventInfo((e3) =>
                                  {
                                      // The charge timer, the weapon glow and the after-image
                                      // effect are per-tick locals. The glow grows across ticks,
                                      // so these locals stay alive between ticks instead of being
                                      // rebuilt.
                                      e3.SetDefaultLocal("timer", 0f);
                                      e3.SetDefaultLocal("effect", new EventInfo.ReturnObj(() =>
                                      {
                                          return EffectCtl.Create(base.chara.GetPart("Wepon1").render.transform, Vector3.zero, "ParSys/PowerAggregateSmall");
                                      }));

                                      e3.SetDefaultLocal("afterEffect", new EventInfo.ReturnObj(() =>
                                        {
                                            return AfterImageCtl.CreateCircleEffect(base.chara.transform, Color.red, Color.yellow, 100, 0.05f, 0.25f);
                                        }));
                                      var circleEventCtl = e3.GetInvokeParams<CircleEventCtl>(0);
                                      // ReactionForce is set again on every tick while charging;
                                      // the "end" hook registered on release resets it.
                                      base.chara.specialStatus = CharaCtl.SpecialStatus.ReactionForce;


                                      var k = e3.parent.GetParams<KeyEnum>(0);

                                      if (base.chara != null)
                                      {
                                          // While the key is held, timer grows by 0.1 per tick. At
                                          // 0.2 (two ticks) chargeLevel rises, the glow grows 1.35
                                          // times and 5 sp is spent. At the cap of 3 the glow is
                                          // about 2.46 times its start size and 15 sp has been
                                          // spent in total.
                                          if (base.chara.controler.Key(k))
                                          {
                                              float timer = e3.GetLocal<float>("timer");
                                              timer += 0.1f;
                                              e3.SetLocal("timer", timer);
                                              if (timer >= 0.2f && chargeLevel < 3)
                                              {
                                                  chargeLevel++;
                                                  e3.GetLocal<EffectCtl>("effect").transform.localScale *= 1.35f;
                                                  e3.SetLocal("timer", 0f);
                                                  base.chara.info.sp -= 5f;
                                              }
                                          }
                                          else
                                          {
                                              // On release, volume grows with charge: 0.25 at
                                              // level 0, 1.75 at level 3.
                                              Game.PlaySound("WavingSticks", "wav", base.chara.transform.position, 0.25f + this.chargeLevel * 0.5f, base.chara.info.atkSpeed - 0.2f);
                                              base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                                              {
                                                  e3.GetLocal<CircleEventCtl>("afterEffect").ToDestroy();
                                                  base.chara.specialStatus = CharaCtl.SpecialStatus.None;
                                              }, name: "end"));
                                              // The forward push is chargeLevel * 2, so at level 0
                                              // it is a zero vector and only the push along the
                                              // input direction below moves the character.
                                              base.chara.CreateNewF(new Vector3(chargeLevel * 2f * base.chara.faceRate, 0f, 0f), 0.6f, false, true);
                                              GameObject.Destroy(e3.GetLocal<EffectCtl>("effect").gameObject);
                                              // atkRate runs from 1.1 at level 0 to 2.0 at level
                                              // 3.
                                              base.chara.info.atkRate = 1.1f + this.chargeLevel * 0.3f;

                                              base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                                                {
                                                    // Higher charge slows the follow-through more:
                                                    // speedRate 0.3 at level 0, 0.12 at level 3.
                                                    base.chara.aniPlayer.speedRate = 0.3f - chargeLevel * 0.06f;
                                                }, name: "rate"));
                                              // The effect scale is clamped to 2.2..2.5. Level 3
                                              // would give 2.56, so it is capped at 2.5.
                                              base.chara.AddEffectEvent("effect", "ParSys/KnifeLight9", Mathf.Clamp(this.chargeLevel * 0.12f + 2.2f, 2.2f, 2.5f));
                                              Vector3 pushForward = base.chara.GetDirectionBias(true);
                                              // pushForward has no facing fallback, so with no
                                              // directional input this push is zero; its size is 2
                                              // + 2 * chargeLevel.
                                              base.chara.CreateNewF(pushForward * (2 + chargeLevel * 2f), 0.6f, false, true);
                                              base.chara.aniPlayer.speed = base.chara.info.atkSpeed;
                                              CharaCtl.AtkBoxEventParamsInfo pars = new CharaCtl.AtkBoxEventParamsInfo("ParSys/Light");
                                              pars.sleepTime = 0.25f + this.chargeLevel * 0.05f;
                                              pars.boxTime = 0.25f + this.chargeLevel * 0.1f;
                                              pars.hitAir = true;
                                              // The box tag becomes "atk0" to "atk3" depending on
                                              // the charge reached.
                                              pars.tag = "atk" + this.chargeLevel;
                                              pars.hitSleepRateSelf = 0.7f;
                                              pars.actionControlUnLock = true;
                                              var control = base.chara.AddAtkBoxEvent(pars);
                                              base.chara.aimMove.move = false;
                                              pars.onAtkEnd = new EventInfo((_e) =>
                                              {
                                                  var _chara = _e.GetInvokeParams<CharaCtl>(1);

                                                  // Each target is launched forward and up: at level 2
                                                  // that is (4.5 * faceRate, 7.0). It is frozen for
                                                  // sleepTime (0.35 at level 2).
                                                  _chara.CreateNewF(new Vector3(base.chara.faceRate * (2.5f + chargeLevel * 1f), 6.5f + chargeLevel * 0.25f, 0), 0.9f, false, true);
                                                  _chara.FLock(base.chara.aniPlayer, pars.sleepTime);
                                              });
                                              base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                                                {
                                                    Game.PlaySound("Knife", "wav", base.chara.transform.position, 0.35f, base.chara.info.atkSpeed - 0.25f);
                                                }, name: "snd"));
                                              // Stopping the tick controller after release keeps
                                              // the callback from firing the slash again.
                                              circleEventCtl.ToDestroy();
                                          }
                                      }
                                  }, e2));
                              }, name: "charge", param: new object[] { _key }));

                            base.chara.aimMove.move = false;
                        }))
                );

            // "断刃斩" is the first sword ground action and uses the same hold-to-charge loop as
            // "上挑斩", with slower charging (a level every 0.3 of timer). On release it drives
            // forward and knocks targets flat, forward and up, rather than launching them high.
            AddActionInfo(new ActionInfo(
                name: "断刃斩",
                weight: 0,
                minHeight: 0,
                minDistance: 0,
                maxDistance: 3,
                enemyAngle: 35,
                condition: new Condition(() =>
                {
                    return base.chara.CheckAniName("Shield") || base.chara.actionCancel || base.chara.inBaseState;
                }),
                eventInfo: new EventInfo(
                        (e) =>
                        {
                            KeyEnum _key = e.GetInvokeParams<KeyEnum>(0);
                            base.chara.info.atkRate = 1f;
                            base.chara.aniPlayer.Play(base.chara.ModAniName("Atk3"));
                            base.chara.aniPlayer.speed = base.chara.info.atkSpeed;
                            base.chara.aniPlayer.AddEvent(new EventInfo((e2) =>
                            {
                                base.chara.aniPlayer.speed = 0;
                                CircleEventCtl.Create(0.1f, new EventInfo((e3) =>
                                {
                                    // Leaves the tick at once if the character no longer exists,
                                    // before any local is created.
                                    if (base.chara == null)
                                    {
                                        return;
                                    }
                                    e3.SetDefaultLocal("timer", 0f);
                                    e3.SetDefaultLocal("effect", new EventInfo.ReturnObj(() =>
                                    {
                                        return EffectCtl.Create(base.chara.GetPart("Wepon1").render.transform, Vector3.zero, "ParSys/PowerAggregateSmall");
                                    }));

                                    e3.SetDefaultLocal("afterEffect", new EventInfo.ReturnObj(() =>
                                    {
                                        return AfterImageCtl.CreateCircleEffect(base.chara.transform, Color.red, Color.yellow, 100, 0.05f, 0.25f);
                                    }));
                                    base.chara.specialStatus = CharaCtl.SpecialStatus.ReactionForce;
                                    var circleEventCtl = e3.GetInvokeParams<CircleEventCtl>(0);

                                    var k = e3.parent.GetParams<KeyEnum>(0);

                                    if (base.chara != null)
                                    {
                                        if (base.chara.controler.Key(k))
                                        {
                                            float timer = e3.GetLocal<float>("timer");
                                            timer += 0.1f;
                                            e3.SetLocal("timer", timer);
                                            if (timer >= 0.3f && chargeLevel < 3)
                                            {
                                                chargeLevel++;
                                                e3.GetLocal<EffectCtl>("effect").transform.localScale *= 1.35f;
                                                e3.SetLocal("timer", 0f);
                                                base.chara.info.sp -= 5f;
                                            }
                                        }
                                        else
                                        {
                                            Game.PlaySound("WavingSticks", "wav", base.chara.transform.position, 0.25f + this.chargeLevel * 0.5f, base.chara.info.atkSpeed - 0.15f);
                                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                                            {
                                                e3.GetLocal<CircleEventCtl>("afterEffect").ToDestroy();
                                                base.chara.specialStatus = CharaCtl.SpecialStatus.None;
                                            }, name: "end"));
                                            GameObject.Destroy(e3.GetLocal<EffectCtl>("effect").gameObject);
                                            // atkRate runs from 1.0 to 1.45, and the effect scale
                                            // from 2.25 to the 2.5 cap (level 3 would give 2.64).
                                            base.chara.info.atkRate = 1 + this.chargeLevel * 0.15f;
                                            base.chara.ExecuteEffectEvent("ParSys/KnifeLight9", Mathf.Clamp(this.chargeLevel * 0.13f + 2.25f, 2.25f, 2.5f));
                                            Vector3 pushForward = base.chara.GetDirectionBias(true);
                                            // Two pushes are added: one along the input direction
                                            // (3 + 3 * level) and one along facing (2 + level). At
                                            // level 1 with input matching facing, they give about
                                            // 6 + 3 = 9 units forward.
                                            base.chara.CreateNewF(pushForward * (3 + chargeLevel * 3f), 0.6f, false, true);
                                            base.chara.CreateNewF(new Vector3(base.chara.faceRate * (2f + chargeLevel * 1f), 0f, 0f), 0.6f, false, true);
                                            base.chara.aniPlayer.speed = base.chara.info.atkSpeed;
                                            CharaCtl.AtkBoxEventParamsInfo pars = new CharaCtl.AtkBoxEventParamsInfo("ParSys/Light");
                                            pars.sleepTime = 0.35f + this.chargeLevel * 0.05f;
                                            pars.boxTime = 0.25f + this.chargeLevel * 0.1f;
                                            pars.hitAir = true;
                                            pars.tag = "atk" + this.chargeLevel;
                                            pars.actionControlUnLock = true;
                                            pars.hitSleepRateSelf = 0.8f;
                                            var control = base.chara.AddAtkBoxEvent(pars);
                                            base.chara.aimMove.move = false;
                                            // The returned controller is given timeReset and its
                                            // own sleepTime of 0.5, separate from the 0.35 + 0.05
                                            // * level stored in pars.
                                            control.timeReset = true;
                                            control.sleepTime = 0.5f;
                                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                                            {
                                                // speedRate falls from 0.55 at level 0 to 0.10 at
                                                // level 3.
                                                base.chara.aniPlayer.speedRate = 0.55f - chargeLevel * 0.15f;
                                            }, name: "rate"));
                                            pars.onAtkEnd = new EventInfo((_e) =>
                                            {
                                                var _chara = _e.GetInvokeParams<CharaCtl>(1);
                                                if (_chara.ground)
                                                {
                                                    // Both branches push the target identically:
                                                    // (faceRate * (5 + level), 3).
                                                    _chara.CreateNewF(new Vector3(base.chara.faceRate * (5f + chargeLevel * 1f), 3, 0), 0.6f, false, true);
                                                }
                                                else
                                                {
                                                    _chara.CreateNewF(new Vector3(base.chara.faceRate * (5f + chargeLevel * 1f), 3, 0), 0.6f, false, true);
                                                }
                                                _chara.FLock(base.chara.aniPlayer, pars.sleepTime);
                                            });
                                            circleEventCtl.ToDestroy();
                                        }
                                    }
                                }, e2));
                            }, name: "charge", param: new object[] { _key }));

                            base.chara.aimMove.move = false;
                        }))
                );

            // "裂地斩" is the third sword ground action, a charged leap that slams down.
            // ReactionForce is set when the action starts, not per tick. On release the character
            // rises, is forced down at "rate2", freezes at "down", and on landing releases a
            // ground blast that pulls targets toward it.
            AddActionInfo(new ActionInfo(
                name: "裂地斩",
                weight: 0,
                minHeight: 0,
                minDistance: 0,
                maxDistance: 3,
                enemyAngle: 35,
                condition: new Condition(() =>
                {
                    return base.chara.CheckAniName("Shield") || base.chara.actionCancel || base.chara.inBaseState;
                }),
                eventInfo: new EventInfo(
                        (e) =>
                        {
                            KeyEnum _key = e.GetInvokeParams<KeyEnum>(0);
                            base.chara.info.atkRate = 1f;
                            base.chara.aniPlayer.Play(base.chara.ModAniName("Atk5"));
                            base.chara.aniPlayer.speed = base.chara.info.atkSpeed;
                            base.chara.specialStatus = CharaCtl.SpecialStatus.ReactionForce;
                            base.chara.aniPlayer.AddEvent(new EventInfo((e2) =>
                            {
                                base.chara.aniPlayer.speed = 0;
                                CircleEventCtl.Create(0.1f, new EventInfo((e3) =>
                                {
                                    e3.SetDefaultLocal("timer", 0f);
                                    e3.SetDefaultLocal("effect", new EventInfo.ReturnObj(() =>
                                    {
                                        return EffectCtl.Create(base.chara.GetPart("Wepon1").render.transform, Vector3.zero, "ParSys/PowerAggregateSmall");
                                    }));

                                    e3.SetDefaultLocal("afterEffect", new EventInfo.ReturnObj(() =>
                                    {
                                        return AfterImageCtl.CreateCircleEffect(base.chara.transform, Color.red, Color.yellow, 100, 0.05f, 0.25f);
                                    }));
                                    var circleEventCtl = e3.GetInvokeParams<CircleEventCtl>(0);

                                    var k = e3.parent.GetParams<KeyEnum>(0);

                                    if (base.chara != null)
                                    {
                                        if (base.chara.controler.Key(k))
                                        {
                                            float timer = e3.GetLocal<float>("timer");
                                            timer += 0.1f;
                                            e3.SetLocal("timer", timer);
                                            if (timer >= 0.2f && chargeLevel < 3)
                                            {
                                                chargeLevel++;
                                                e3.GetLocal<EffectCtl>("effect").transform.localScale *= 1.35f;
                                                e3.SetLocal("timer", 0f);
                                                base.chara.info.sp -= 5f;
                                            }
                                        }
                                        else
                                        {
                                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                                            {
                                                e3.GetLocal<CircleEventCtl>("afterEffect").ToDestroy();
                                                base.chara.specialStatus = CharaCtl.SpecialStatus.None;
                                            }, name: "end"));
                                            var effectCtl = e3.GetLocal<EffectCtl>("effect");
                                            GameObject.Destroy(effectCtl.gameObject);
                                            // The rising slash uses atkRate 1.2 + 0.35 * level,
                                            // which is 2.25 at level 3. The effect scale stays
                                            // inside 2.0..2.4 because 0.12 * 3 + 2 = 2.36.
                                            base.chara.info.atkRate = 1.2f + this.chargeLevel * 0.35f;
                                            base.chara.AddEffectEvent("effect", "ParSys/PickAttackKnifeLight", Mathf.Clamp(this.chargeLevel * 0.12f + 2f, 2f, 2.4f));
                                            // An upward push of 7 + 2 * level combines with a
                                            // forward push of 5 + 2 * level. At level 2 these are
                                            // 11 up and 9 forward.
                                            base.chara.CreateNewF(new Vector3(0, 7 + this.chargeLevel * 2f, 0), 0.9f, false, true);
                                            base.chara.CreateNewF(new Vector3(base.chara.faceRate * (5f + chargeLevel * 2f), 0f, 0f), 0.6f, false, true);
                                            base.chara.aniPlayer.speed = base.chara.info.atkSpeed;
                                            CharaCtl.AtkBoxEventParamsInfo pars = new CharaCtl.AtkBoxEventParamsInfo("ParSys/Light");
                                            pars.sleepTime = 0.35f + this.chargeLevel * 0.05f;
                                            pars.boxTime = 0.2f + this.chargeLevel * 0.02f;
                                            pars.hitAir = true;
                                            pars.tag = "atk" + this.chargeLevel;
                                            pars.hitSleepRateSelf = 0f;
                                            pars.force = new Vector3(0f, 5, 0);
                                            pars.forceRate = 0.5f;
                                            var control = base.chara.AddAtkBoxEvent(pars);
                                            // At "rate", playback slows and all F entries are
                                            // cleared, ending the rise so "rate2" can force the
                                            // drop.
                                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                                            {
                                                base.chara.aniPlayer.speedRate = 0.55f - chargeLevel * 0.05f;
                                                F.RemoveAllF(base.chara.transform);
                                            }, name: "rate"));

                                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                                            {
                                                base.chara.CreateNewF(new Vector3(2f, -15, 0), damp: 0.9f, bind: false, converselyX: true);
                                            }, name: "rate2"));//down
                                            // At "down", the animation is locked and frozen until
                                            // the landing handler unlocks it. Queuing the landing
                                            // handler here means it only fires for this fall.
                                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                                            {
                                                base.chara.lockAniPlay = true;
                                                base.chara.aniPlayer.speed = 0;
                                                Game.PlaySound("WavingSticks", "wav", base.chara.transform.position, 0.25f + this.chargeLevel * 0.5f, base.chara.info.atkSpeed - 0.15f);
                                                base.chara.AddJumpGroundEvent(new EventInfo((__e) =>
                                                {
                                                    base.chara.lockAniPlay = false;
                                                    base.chara.aniPlayer.speed = base.chara.info.atkSpeed;
                                                    base.chara.aniPlayer.speedRate = 0.55f - chargeLevel * 0.1f;
                                                    F.RemoveAllF(base.chara.transform);

                                                    // The shake grows and shortens with charge:
                                                    // magnitude 0.1, duration 0.8 at level 0; magnitude
                                                    // 0.25, duration 0.5 at level 3.
                                                    GameManager.instance.cameraLockCtl.Shock(new Vector3(1, 1, 1) * (0.1f + this.chargeLevel * 0.05f), 0.8f - this.chargeLevel * 0.1f);
                                                    if (control != null) 
                                                    {
                                                        GameObject.Destroy(control.gameObject);
                                                    }
                                                    var resultEffect = EffectCtl.Create(base.chara.indicatorTrs.position, "ParSys/AtkBreakEffect");
                                                    resultEffect.OrderBind(base.chara.order);
                                                    resultEffect.BindAniSpeed(base.chara.aniPlayer, float.MaxValue);
                                                    resultEffect.transform.localScale = Vector3.one * (0.8f + chargeLevel * 0.11f);
                                                    if (effectCtl != null)
                                                    {
                                                        GameObject.Destroy(effectCtl.gameObject);
                                                    }
                                                    Game.PlaySound("HeavyGrdBreak", "wav", base.chara.transform.position, 0.25f + this.chargeLevel * 0.15f, 1f - this.chargeLevel * 0.05f);
                                                    // The slam blast is weaker than the rising slash, at
                                                    // 0.25 + 0.1 * level. Its size grows as 1 + 0.4 *
                                                    // level, so 2.2 at level 3.
                                                    base.chara.info.atkRate = 0.25f + this.chargeLevel * 0.1f;
                                                    CharaCtl.AtkBoxEventParamsInfo _pars = new CharaCtl.AtkBoxEventParamsInfo("ParSys/Strike");
                                                    _pars.sleepTime = 0.15f + this.chargeLevel * 0.1f;
                                                    _pars.boxTime = 0.15f + this.chargeLevel * 0.05f;
                                                    _pars.hitAir = true;
                                                    _pars.actionControlUnLock = false;
                                                    _pars.hitSleepRateSelf = 0f;
                                                    _pars.onAtkEnd = new EventInfo((___e) =>
                                                    {
                                                        var _chara = ___e.GetInvokeParams<CharaCtl>(1);
                                                        F.RemoveAllF(_chara.transform);
                                                        // The negated offset points back at the attacker, so
                                                        // targets are pulled inward with y set to 5. A
                                                        // target 2 units to the right gets (-1, 5, 0).
                                                        Vector3 _v = -(_chara.transform.position - base.chara.transform.position).normalized * 1f;
                                                        _v.y = 5;
                                                        _chara.CreateNewF(_v, damp: 0.9f, bind: false);
                                                    });
                                                    var _atkBoxEventCtl = base.chara.AddAtkBoxEvent(base.chara.transform.position, 1f + chargeLevel * 0.4f, _pars);
                                                    GameManager.SetObjParent(_atkBoxEventCtl.transform, false);
                                                    _atkBoxEventCtl.transform.position = base.chara.indicatorTrs.position;
                                                }));
                                            }, name: "down"));

                                            // At "grd" the character stops dead: F entries are
                                            // cleared and velocity is zeroed.
                                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                                            {
                                                F.RemoveAllF(base.chara.transform);
                                                base.chara.rigidbody.velocity = Vector3.zero;
                                            }, name: "grd"));
                                            circleEventCtl.ToDestroy();
                                        }
                                    }
                                }, e2));
                            }, name: "charge", param: new object[] { _key }));

                            base.chara.aimMove.move = false;
                        }))
                );

            // "破空斩" is a charged thrust with slow charging: a level needs 0.5 of timer (five
            // ticks) and costs 10 sp. It is not one of the actions OnUpdate dispatches.
            AddActionInfo(new ActionInfo(
                name: "破空斩",
                weight: 0,
                minHeight: 0,
                minDistance: 0,
                maxDistance: 3,
                enemyAngle: 35,
                condition: new Condition(() =>
                {
                    return base.chara.CheckAniName("Shield") || base.chara.actionCancel || base.chara.inBaseState;
                }),
                eventInfo: new EventInfo(
                        (e) =>
                        {
                            KeyEnum _key = e.GetInvokeParams<KeyEnum>(0);
                            base.chara.info.atkRate = 1f;
                            base.chara.aniPlayer.Play(base.chara.ModAniName("Atk3"));
                            base.chara.aniPlayer.speed = base.chara.info.atkSpeed;
                            base.chara.aniPlayer.AddEvent(new EventInfo((e2) =>
                            {
                                base.chara.aniPlayer.speed = 0;
                                CircleEventCtl.Create(0.1f, new EventInfo((e3) =>
                                {
                                    e3.SetDefaultLocal("timer", 0f);
                                    e3.SetDefaultLocal("effect", new EventInfo.ReturnObj(() =>
                                    {
                                        return EffectCtl.Create(base.chara.GetPart("Wepon1").render.transform, Vector3.zero, "ParSys/PowerAggregateSmall");
                                    }));

                                    e3.SetDefaultLocal("afterEffect", new EventInfo.ReturnObj(() =>
                                    {
                                        return AfterImageCtl.CreateCircleEffect(base.chara.transform, Color.red, Color.yellow, 100, 0.05f, 0.25f);
                                    }));

                                    var circleEventCtl = e3.GetInvokeParams<CircleEventCtl>(0);

                                    var k = e3.parent.GetParams<KeyEnum>(0);

                                    if (base.chara != null)
                                    {
                                        if (base.chara.controler.Key(k))
                                        {
                                            float timer = e3.GetLocal<float>("timer");
                                            timer += 0.1f;
                                            e3.SetLocal("timer", timer);
                                            if (timer >= 0.5f && chargeLevel < 3)
                                            {
                                                chargeLevel++;
                                                // ReactionForce and its "end" reset are added only
                                                // when level 1 is first reached. A release at level
                                                // 0 fires the thrust without them.
                                                if (chargeLevel == 1) 
                                                {
                                                    base.chara.specialStatus = CharaCtl.SpecialStatus.ReactionForce;
                                                    base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                                                    {
                                                        e3.GetLocal<CircleEventCtl>("afterEffect").ToDestroy();
                                                        base.chara.specialStatus = CharaCtl.SpecialStatus.None;
                                                    }, name: "end"));
                                                }
                                                e3.GetLocal<EffectCtl>("effect").transform.localScale *= 1.35f;
                                                e3.SetLocal("timer", 0f);
                                                base.chara.info.sp -= 10f;
                                            }
                                        }
                                        else
                                        {
                                            Game.PlaySound("WavingSticks", "wav", base.chara.transform.position, 0.25f + this.chargeLevel * 0.5f, base.chara.info.atkSpeed - 0.1f);
                                            e3.GetLocal<CircleEventCtl>("afterEffect").ToDestroy(); 
                                            var effectCtl = e3.GetLocal<EffectCtl>("effect");
                                            GameObject.Destroy(effectCtl.gameObject);
                                            // Damage scales steeply: atkRate 1, 3, 5, 7 for levels
                                            // 0 to 3.
                                            base.chara.info.atkRate = 1f + this.chargeLevel * 2f;
                                            // The effect scale is 1.8 at level 0 and already hits
                                            // the 2.2 cap at level 1 (0.4 + 1.8).
                                            base.chara.AddEffectEvent("effect", "ParSys/KnifeLight9", UnityEngine.Mathf.Clamp(this.chargeLevel * 0.4f +1.8f, 1.8f, 2.2f));
                                            base.chara.CreateNewF(new Vector3(base.chara.faceRate * (3f + chargeLevel * 3f), 0f, 0f), 0.6f, false, true);
                                            base.chara.aniPlayer.speed = base.chara.info.atkSpeed;
                                            CharaCtl.AtkBoxEventParamsInfo pars = new CharaCtl.AtkBoxEventParamsInfo("ParSys/Light");
                                            pars.sleepTime = 0.1f + this.chargeLevel * 0.1f;
                                            pars.boxTime = 0.25f + this.chargeLevel * 0.1f;
                                            pars.hitAir = false;
                                            pars.tag = "atk" + this.chargeLevel;
                                            base.chara.AddAtkBoxEvent(pars);
                                            base.chara.aimMove.move = false;
                                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                                            {
                                                base.chara.aniPlayer.speedRate = 0.55f - chargeLevel * 0.15f;
                                            }, name: "rate"));
                                            pars.onAtkEnd = new EventInfo((_e) =>
                                            {
                                                var _chara = _e.GetInvokeParams<CharaCtl>(1);
                                                if (_chara.ground)
                                                {
                                                    // Both branches give the target the same flat push
                                                    // (2 + 3 * level) * faceRate. At level 3 that is 11.
                                                    _chara.CreateNewF(new Vector3(base.chara.faceRate * (2f + chargeLevel * 3f), 0, 0), 0.9f, false, true);
                                                }
                                                else
                                                {
                                                    _chara.CreateNewF(new Vector3(base.chara.faceRate * (2f + chargeLevel * 3f), 0.0f, 0f), 0.9f, false, true);
                                                }
                                                _chara.FLock(base.chara.aniPlayer, pars.sleepTime);
                                            });
                                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                                            {
                                                Game.PlaySound("Knife", "wav", base.chara.transform.position, 0.35f, base.chara.info.atkSpeed - 0.25f);
                                            }, name: "snd"));
                                            circleEventCtl.ToDestroy();
                                        }
                                    }
                                }, e2));
                            }, name: "charge", param: new object[] { _key }));

                            base.chara.aimMove.move = false;
                        }))
                );


            // "跳跃攻击" is an air slash that follows "跳跃", or "上X挑斩" when that has left the character
            // airborne.
            AddActionInfo(new ActionInfo(
                name: "跳跃攻击",
                weight: 1,
                minHeight: 0.1f,
                minDistance: 0,
                maxDistance: 3,
                enemyAngle: 35,
                condition: new Condition(() =>
                {
                    return (base.chara.actionCancel && (base.chara.CheckAniName("Jump") ||
                        (base.chara.CheckAniName("Atk4") && !base.chara.ground)));
                }),
             eventInfo: new EventInfo(
                     (e) =>
                     {
                         base.chara.info.atkRate = 1f;
                         base.chara.aniPlayer.Play(base.chara.ModAniName("JumpAtk"));
                         base.chara.aniPlayer.speed = base.chara.info.atkSpeed;
                         base.chara.AddEffectEvent("effect", "ParSys/KnifeLight2");
                         base.chara.AddAtkBoxEvent("atk", "ParSys/Light", new Vector3(3, 0, 0), 0.9f, 0.2f, false, 0.2f);
                         base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                         {
                             Game.PlaySound("Knife", "wav", base.chara.transform.position, 0.2f, base.chara.info.atkSpeed - 0.1f);
                         }, name: "snd"));
                         base.chara.aimMove.move = false;
                     }))
               );

            // "上X挑斩" is a launching slash. An AI-controlled character uses it only within 1.5 of
            // its enemy, while key control has no distance limit. It is never allowed during
            // Charge, so it cannot cut off "蓄力".
            AddActionInfo(new ActionInfo(
                name: "上X挑斩",
                weight: 1,
                minHeight: 0,
                minDistance: 0,
                maxDistance: 3,
                enemyAngle: 35,
                condition: new Condition(() =>
                {
                    return !base.chara.CheckAniName("Charge") && (base.chara.actionCancel || base.chara.inBaseState) &&
                    (this.enemyDistance <= 1.5f || !this.aiControl);
                }),
                eventInfo: new EventInfo(
                        (e) =>
                        {
                            var _atked = base.chara.CheckAniName("Atk");
                            base.chara.info.atkRate = 1.5f;
                            // When cancelling another action it plays with the "fast" tag; from
                            // the base state it plays normally.
                            if (base.chara.actionCancel)
                            {
                                base.chara.aniPlayer.PlayWithTag(base.chara.ModAniName("Atk4"), "fast");
                            }
                            else
                            {
                                base.chara.aniPlayer.Play(base.chara.ModAniName("Atk4"));
                            }
                            base.chara.aniPlayer.speed = base.chara.info.atkSpeed;
                            base.chara.AddEffectEvent("effect", "ParSys/KnifeLight2");
                            CharaCtl.AtkBoxEventParamsInfo pars = new CharaCtl.AtkBoxEventParamsInfo("ParSys/Light");
                            pars.sleepTime = 0.3f;
                            pars.boxTime = 0.25f;
                            pars.hitAir = true;
                            base.chara.AddAtkBoxEvent(pars);
                            base.chara.aimMove.move = false;
                            pars.onAtkEnd = new EventInfo((_e) =>
                            {
                                var _chara = _e.GetInvokeParams<CharaCtl>(1);
                                // A grounded target is launched to (1.2 * faceRate, 5); an
                                // airborne one only to height 2.5 so it is not juggled too far.
                                if (_chara.ground)
                                {
                                    _chara.CreateNewF(new Vector3(base.chara.faceRate * 1.2F, 5, 0), 0.9f, false, true);
                                }
                                else
                                {
                                    _chara.CreateNewF(new Vector3(base.chara.faceRate * 1.2F, 2.5f, 0), 0.9f, false, true);
                                }
                                _chara.FLock(base.chara.aniPlayer, pars.sleepTime);
                            });
                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                            {
                                Game.PlaySound("Knife", "wav", base.chara.transform.position, 0.35f, base.chara.info.atkSpeed - 0.25f);
                            }, name: "snd"));
                            // At "toJump" the attacker, if alive and grounded, hops after the
                            // target with (0.5 * faceRate, 5, 0). An AI-controlled character is
                            // allowed to move again, the only place aimMove.move is turned back
                            // on.
                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                            {
                                var _chara = _e.GetParams<CharaCtl>(0);
                                if (_chara != null && _chara.isLiving && _chara.ground)
                                {
                                    if (_chara.ground)
                                    {
                                        _chara.CreateNewF(new Vector3(_chara.faceRate * 0.5f, 5, 0), 0.9f, false, true);
                                    }
                                    else
                                    {
                                        _chara.CreateNewF(new Vector3(0, 2, 0), 0.9f, false, true);
                                    }
                                    if (this.aiControl)
                                    {
                                        base.chara.aimMove.move = true;
                                    }
                                }
                            }, name: "toJump", param: new object[] { base.chara }));
                            base.chara.aimMove.move = false;
                        }))
                 );

            // "盾破反击" is the knife's fourth ground action, a shield bash that stuns. atkRate is
            // 1.5, or 2.5 during a shieldWasHit window.
            AddActionInfo(new ActionInfo(
                name: "盾破反击",
                weight: 1,
                minHeight: 0,
                minDistance: 0,
                maxDistance: 1.5f,
                enemyAngle: 35,
                condition: new Condition(() =>
                {
                    return base.chara.inBaseState || base.chara.actionCancel;
                }),
                eventInfo: new EventInfo(
                        (e) =>
                        {
                            base.chara.info.atkRate = 1.5f;
                            if (this.shieldWasHit)
                            {
                                base.chara.info.atkRate++;
                            }
                            base.chara.aniPlayer.Play(base.chara.ModAniName("ShieldBreak"));
                            base.chara.aniPlayer.speed = base.chara.info.atkSpeed;
                            // Two identical 7.5 * faceRate pushes are added, one at "effect" and
                            // one at "atkF", so the character steps in twice.
                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                            {
                                Vector3 force = new Vector3(7.5f * base.chara.faceRate, 0, 0);
                                base.chara.CreateNewF(force, 0.45f, true, true);
                                base.chara.ExecuteEffectEvent("ParSys/ShieldBreakEffect").transform.localScale *= 1.2f;
                            }, name: "effect"));
                            base.chara.specialStatus = CharaCtl.SpecialStatus.MaintainReactionForce;
                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                            {
                                base.chara.specialStatus = CharaCtl.SpecialStatus.None;
                            }, name: "end", param: new object[] { shieldWasHit }));

                            CharaCtl.AtkBoxEventParamsInfo pars = new CharaCtl.AtkBoxEventParamsInfo("ParSys/Strike");
                            pars.sleepTime = 0.35f;
                            pars.boxTime = 0.35f;
                            pars.tag = "atk";
                            pars.hitSleepRateSelf = 0.6f;
                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                            {

                                Vector3 force = new Vector3(7.5f * base.chara.faceRate, 0, 0);
                                base.chara.CreateNewF(force, 0.45f, true, true);
                                Game.PlaySound("ShieldAtk", "wav", base.chara.transform.position, 0.3f, 1.2f);

                            }, name: "atkF", param: new object[] { shieldWasHit }));
                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                            {
                                var ctl = EffectCtl.Create(base.chara.transform, base.chara.indicatorTrs.localPosition, "ParSys/Crit");
                                GameHelp.SetAbsParent(ctl.transform, base.chara.transform);
                            }, name: "critEffect", param: new object[] { shieldWasHit }));
                            pars.onAtkEnd = new EventInfo((_e) =>
                            {
                                var _chara = _e.GetInvokeParams<CharaCtl>(1);
                                // Dizzy is certain during a shieldWasHit window and otherwise
                                // applied by a 0.25 random roll.
                                if (shieldWasHit || GameHelp.RanRate(0.25f))
                                {
                                    BuffCtl.Create(_chara, "Dizzy", 1, 3f);
                                }
                                F.RemoveAllF(_chara.transform);
                                // The knockback direction is flat and away from the attacker, with
                                // depth halved before normalizing. An offset (3, 0, 2) becomes (3,
                                // 0, 1), normalizes to about (0.95, 0, 0.32) and, times 15, gives
                                // about (14.2, 0, 4.7).
                                Vector3 delta = -base.chara.transform.position + _chara.transform.position;
                                delta.y = 0;
                                delta.z *= 0.5f;
                                _chara.CreateNewF(delta.normalized * 15f, 0.5f, false, true);
                                _chara.FLock(base.chara.aniPlayer, pars.sleepTime);
                            });
                            base.chara.AddAtkBoxEvent(pars);
                            // Consumes this action's copy of the block flag.
                            this.shieldWasHitShieldBreak = false;
                            base.chara.aimMove.move = false;
                        }))
                );

            // "盾冲击" is a grounded shield rush that shows the shield bar. It cannot cancel out of
            // ShieldBreak or HitAir.
            AddActionInfo(new ActionInfo(
                name: "盾冲击",
                weight: 1,
                minHeight: 0f,
                minDistance: 0,
                maxDistance: 2,
                enemyAngle: 35,
                condition: new Condition(() =>
                {
                    return base.chara.ground && (base.chara.inBaseState || (base.chara.actionCancel && !base.chara.CheckAniName("ShieldBreak") && !base.chara.CheckAniName("HitAir")));
                }),
                eventInfo: new EventInfo(
                        (e) =>
                        {
                            // inBaseState is read before the new animation starts, because
                            // starting the rush changes it; the "atkF" push depends on the value
                            // from before the rush.
                            var inBaseState = base.chara.inBaseState;
                            this.shieldBarCtl.alpha = 1f;
                            this.shieldBarAlphaTimer.timer = 0f;
                            base.chara.info.atkRate = 1f;
                            base.chara.aniPlayer.PlayWithTag(base.chara.ModAniName("ShieldBreak"),"critEffect");
                            base.chara.aniPlayer.speed = base.chara.info.atkSpeed;
                            base.chara.AddEffectEvent("effect", "ParSys/ShieldBreakEffect");
                            base.chara.specialStatus = CharaCtl.SpecialStatus.ReactionForce;

                            var circleEffect = AfterImageCtl.CreateCircleEffect(base.chara.transform, Color.red, Color.yellow, 100, 0.05f, 0.25f);

                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                            {
                                base.chara.specialStatus = CharaCtl.SpecialStatus.None;
                                GameObject.Destroy(circleEffect);
                            }, name: "end"));

                            CharaCtl.AtkBoxEventParamsInfo pars = new CharaCtl.AtkBoxEventParamsInfo("ParSys/Strike");
                            pars.sleepTime = 0.25f;
                            pars.hitAir = true;
                            pars.boxTime = 0.25f;
                            pars.tag = "atk";
                            Vector3 delta = Vector3.right * base.chara.faceRate;
                            delta.y = 0;
                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                            {
                                var _deltda = _e.GetParams<Vector3>(0);
                                var _inBaseState = _e.GetParams<bool>(1);
                                _deltda = base.chara.GetDirectionBias(true);
                                if (_deltda == Vector3.zero)
                                {
                                    _deltda = Vector3.right * base.chara.faceRate;
                                }
                                base.chara.FacingPosition(base.chara.transform.position + _deltda);
                                // From the base state the rush pushes 7; chained from another
                                // action it pushes only 3.
                                if (_inBaseState)
                                {
                                    base.chara.CreateNewF(_deltda * 7f, 0.6f, true, true);
                                }
                                else
                                {
                                    base.chara.CreateNewF(_deltda * 3f, 0.6f, true, true);
                                }
                                Game.PlaySound("ShieldAtk", "wav", base.chara.transform.position, 0.3f, 1.2f);

                            }, name: "atkF", param: new object[] { delta, inBaseState }));
                            pars.onAtkEnd = new EventInfo((_e) =>
                            {
                                var _chara = _e.GetInvokeParams<CharaCtl>(1);
                                F.RemoveAllF(_chara.transform);
                                // Targets are pushed 8 flat and away, with depth halved as in
                                // "盾破反击", plus a separate upward push of 4.
                                Vector3 _delta = -base.chara.transform.position + _chara.transform.position;
                                _delta.y = 0;
                                _delta.z *= 0.5f;
                                _chara.CreateNewF(_delta.normalized * 8f, 0.5f, false, true);
                                _chara.CreateNewF(new Vector3(0, 4, 0), 0.9f, false, true);
                                _chara.FLock(base.chara.aniPlayer, pars.sleepTime);
                            });
                            base.chara.AddAtkBoxEvent(pars);
                            base.chara.aimMove.move = false;
                        }))
                 );

            // "跳跃" is the jump OnUpdate triggers on the Jump key. It is only allowed on the
            // ground, outside an F lock and not while already jumping. jumpState stays true until
            // "end", and while it is set OnUpdate treats weapon keys as air attacks.
            AddActionInfo(new ActionInfo(
                 name: "跳跃",
                 weight: 1,
                 minHeight: 0.1f,
                 minDistance: 0,
                 maxDistance: 3,
                 enemyAngle: 35,
                 condition: new Condition(() =>
                 {
                     return (!base.chara.fLockState && base.chara.ground && !base.chara.CheckAniName("Jump") &&
                        (base.chara.inBaseState || base.chara.actionCancel));
                 }),
                 eventInfo: new EventInfo(
                         (e) =>
                         {
                             this.jumpState = true;
                             base.chara.aniPlayer.Play(base.chara.ModAniName("Jump"));
                             base.chara.aniPlayer.speed = 1f;
                             base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                             {
                                 this.jumpState = false;
                             }, name: "end"));
                             // At "beginJump" hitState is cleared and an upward push of 6.5 (damp
                             // 0.9) is added.
                             base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                             {
                                 base.chara.hitState = false;
                                 base.chara.CreateNewF(new Vector3(0, 6.5f, 0), 0.9f, false, true);
                                 Game.PlaySound("JumpUp", "wav", base.chara.transform.position, 0.1f, 0.6f);
                             }, name: "beginJump"));
                             // At "jumpUp" playback stops at speed 0.
                             base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                             {
                                 base.chara.aniPlayer.speed = 0;
                             }, name: "jumpUp"));
                             base.chara.aimMove.move = false;
                         })));

            // "后跳斩" is a backstep slash. The condition groups as (grounded and in base state) or
            // actionCancel, so a cancel qualifies even in the air.
            AddActionInfo(new ActionInfo(
                name: "后跳斩",
                weight: 1,
                minHeight: 0.1f,
                minDistance: 0,
                maxDistance: 3,
                enemyAngle: 35,
                condition: new Condition(() =>
                {
                    return (base.chara.ground && base.chara.inBaseState) || base.chara.actionCancel;
                }),
                eventInfo: new EventInfo(
                        (e) =>
                        {
                            base.chara.aniPlayer.Play(base.chara.ModAniName("Backwards"));
                            base.chara.aniPlayer.speed = 1f;
                            base.chara.info.atkRate = 1.3f;
                            base.chara.specialStatus = CharaCtl.SpecialStatus.ReactionForce;
                            var circleEffect = AfterImageCtl.CreateCircleEffect(base.chara.transform, Color.black, ColorHelp.GetColor("淡蓝"), 100, 0.05f, 0.25f);
                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                            {
                                base.chara.specialStatus = CharaCtl.SpecialStatus.None;
                                GameObject.Destroy(circleEffect);
                            }, name: "end"));
                            CharaCtl.AtkBoxEventParamsInfo pars = new CharaCtl.AtkBoxEventParamsInfo("ParSys/Light");
                            pars.sleepTime = 0.25f;
                            pars.boxTime = 0.45f;
                            pars.hitAir = false;
                            pars.force = new Vector3(-2f, 0, 0);
                            pars.forceRate = 0.6f;
                            base.chara.AddAtkBoxEvent(pars);
                            base.chara.aimMove.move = false;
                            base.chara.AddEffectEvent("effect", "ParSys/KnifeLight");
                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                            {
                                Game.PlaySound("Knife", "wav", base.chara.transform.position, 0.35f, base.chara.info.atkSpeed - 0.25f);
                            }, name: "snd"));
                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                            {
                                // The hop keeps the input's vertical part but always goes
                                // backward: x becomes -|x| * faceRate. With input (0.6, 0.8, 0)
                                // facing right this gives (-0.6, 0.8, 0) * 5 = (-3, 4, 0). With no
                                // input the (1, 0, 0) fallback gives a flat backstep of 5.
                                Vector3 force = base.chara.GetDirectionBias(true);
                                if (force == Vector3.zero) 
                                {
                                    force = Vector3.right;
                                }
                                force.x = - Mathf.Abs(force.x) * base.chara.faceRate;
                                base.chara.CreateNewF(force * 5f, 0.75f, false, true);
                                Game.PlaySound("JumpUp", "wav", base.chara.transform.position, 0.1f, 0.6f);
                            }, name: "beginJump"));
                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                            {
                                base.chara.aniPlayer.speedRate = 0.5f;
                            }, name: "jumpUp"));
                            // On touchdown, dust and sound play, and each F entry is weakened: f
                            // is halved and damp multiplied by 0.4, which cuts the slide short.
                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                            {
                                EffectCtl.Create(base.chara.transform.position, "ParSys/DustSmall");
                                Game.PlaySound("JumpDown", "wav", base.chara.transform.position, 0.6f, 1f);
                                foreach (var item in F.GetFList(base.chara.gameObject))
                                {
                                    item.f *= 0.5f;
                                    item.damp *= 0.4f;
                                }
                            }, name: "grd"));
                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                            {
                                base.chara.aniPlayer.speedRate = 1f;
                            }, name: "JumpDown"));
                            base.chara.aimMove.move = false;
                        }))
                );

            // "蓄力" raises chargeLevel for "盾后坠击". It is only available after a blocked hit: the
            // SplitGrd flag must be set and the shieldWasHit window still open.
            AddActionInfo(new ActionInfo(
                name: "蓄力",
                weight: 0,
                minHeight: 0.1f,
                minDistance: 0,
                maxDistance: 3,
                enemyAngle: 35,
                condition: new Condition(() =>
                {
                    return this.shieldWasHitSplitGrd && base.chara.ground && this.shieldWasHit &&
                        (base.chara.actionCancel || base.chara.inBaseState);
                }),
                eventInfo: new EventInfo(
                        (e) =>
                        {
                            base.chara.info.atkRate = 1f;
                            base.chara.aimMove.move = false;
                            base.chara.specialStatus = CharaCtl.SpecialStatus.ReactionForce;
                            // While the Charge animation is still in its start-to-charge part, the
                            // call keeps that part playing. Otherwise the charge part loops, and
                            // when CheckUnAniCirclePlay returns true the charge glow is created if
                            // needed and the timer advances.
                            if (!base.chara.CheckAniName("Charge", "start", "charge"))
                            {
                                if (base.chara.CheckUnAniCirclePlay("Charge", "charge", "charge"))
                                {
                                    if (chargeEffect == null)
                                    {
                                        chargeEffect = EffectCtl.Create(base.chara.GetPart("Wepon1").render.transform, Vector3.zero, "ParSys/PowerAggregateSmall");
                                        chargeEffect.transform.localScale *= 0.5f;
                                    }
                                    if (chargeLevel < 3)
                                    {
                                        // The timer grows only by the fixed step of each call, so
                                        // charge builds only while the action keeps being invoked.
                                        // Every 0.5 s adds a level: three levels take 1.5 s. Each
                                        // level adds 10 to the glow's emission rate and 1.5 times
                                        // to its scale.
                                        floatChargeTimer += Game.RealFixedDeltaTime();
                                        if (floatChargeTimer >= 0.5f)
                                        {
                                            chargeEffect.parSys.emissionRate += 10f;
                                            chargeEffect.transform.localScale *= 1.5f;
                                            floatChargeTimer = 0;
                                            chargeLevel++;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                base.chara.CheckUnAniCirclePlay(base.chara.ModAniName("Charge"), "start", "charge");
                            }
                            base.chara.aniPlayer.speed = 1f;
                        }))
                );

            // "盾防" raises the shield while Down is held, and walks at reduced speed when there is
            // directional input. An empty shield or being airborne always blocks it.
            AddActionInfo(new ActionInfo(
                name: "盾防",
                weight: 0.2f,
                minHeight: 0,
                minDistance: 0,
                maxDistance: 2,
                enemyAngle: 35,
                condition: new Condition(() =>
                {
                    // From the base state, or with actionCancel open outside HitAir, it is
                    // allowed. Otherwise it is allowed if CheckAniName("HitAir", "grd", "end") is
                    // true, or if a Shield animation is already playing outside its back-to-hit
                    // part.
                    if (base.chara.info.shield > 0 && base.chara.ground)
                    {
                        if (!base.chara.inBaseState)
                        {
                            if (!base.chara.actionCancel || base.chara.CheckAniName("HitAir"))
                            {
                                if (!base.chara.CheckAniName("HitAir", "grd", "end"))
                                {
                                    return base.chara.CheckAniName("Shield") && !base.chara.CheckAniName("Shield", "back", "hit");
                                }
                            }
                        }
                        return true;
                    }
                    return false;
                }),
                eventInfo: new EventInfo(
                        (e) =>
                        {
                            // Using toShiledTimer restarts its cooldown; "盾防解除" reads canUse on
                            // the same timer.
                            this.toShiledTimer.Use();
                            this.shieldBarCtl.alpha = 1f;
                            this.shieldBarAlphaTimer.timer = 0f;
                            Vector3 delta = base.chara.GetDirectionBias(true);
                            if (delta != Vector3.zero)
                            {
                                // Input along the facing direction plays Shield's begin-to-move
                                // part, input against it plays move-to-back; facing is not
                                // changed.
                                if (delta.x * base.chara.faceRate > 0)
                                {
                                    base.chara.CheckUnAniCirclePlay("Shield", "begin", "move", 0.35f);
                                }
                                else
                                {
                                    base.chara.CheckUnAniCirclePlay("Shield", "move", "back", 0.35f);
                                }
                                // Guarding halves nothing but slows walking to 20% of movSpeed
                                // (0.8 when movSpeed is 4), aimed one unit along the input.
                                base.chara.aimMove.v = base.chara.info.movSpeed * 0.2f;
                                base.chara.aimMove.Aim(base.chara.transform.localPosition + delta.normalized, true, true);

                            }
                            else
                            {
                                // With no input, the begin part loops. A guard currently in its
                                // back-to-hit reaction is left to finish first.
                                if (!base.chara.CheckAniName("Shield", "back", "hit"))
                                {
                                    if (base.chara.CheckUnAniCirclePlay("Shield", "begin", "begin"))
                                    {
                                        base.chara.aimMove.move = false;
                                        base.chara.aniPlayer.speed = 1;
                                    }
                                }
                            }

                        }))
                );

            // "盾防解除" ends the guard by playing Idle. maxDistance 1000 and enemyAngle 180 remove
            // the range and angle limits. When OnUpdate calls it, controler is already non-null,
            // so the condition comes down to being in a Shield animation.
            AddActionInfo(new ActionInfo(
                name: "盾防解除",
                weight: 1,
                minHeight: 0,
                minDistance: 0,
                maxDistance: 1000,
                enemyAngle: 180,
                condition: new Condition(() =>
                {
                    return base.chara.CheckAniName("Shield") && (this.toShiledTimer.canUse || base.chara.controler != null);
                }),
                eventInfo: new EventInfo(
                        (e) => {
                            base.chara.aniPlayer.Play(base.chara.ModAniName("Idle"));
                            this.toShiledTimer.Use();
                            base.chara.aniPlayer.speed = 1f;
                        }))
                );
        }

        /// <summary>
        /// Shared cooldowns: toShiledTimer (1) spaces guard start and release. shieldBarAlphaTimer
        /// (2) delays the bar fade. shieldWasHitCdTimer (5, or 1.5 after a ShieldBreak block) sets
        /// how long shieldWasHit stays true. lockShieldRecoveryTimer (3, or 6 when the shield is
        /// empty) pauses regeneration.
        /// </summary>
        CDTimer toShiledTimer = new CDTimer(1f);
        protected CDTimer shieldBarAlphaTimer = new CDTimer(2);
        protected CDTimer shieldWasHitCdTimer = new CDTimer(5);
        private CDTimer lockShieldRecoveryTimer = new CDTimer(3f);


        /// <summary>
        /// Runs when this character is hit. Parameter 1 is the attacker and parameter 2 the hit
        /// value. A hit from a missing or dead attacker is ignored completely, including the
        /// regeneration lock at the end.
        /// </summary>
        protected override void OnHitEvent(EventInfo eventInfo)
        {
            CharaCtl iChara = eventInfo.GetParams<CharaCtl>(1);
            float hitValue = eventInfo.GetParams<float>(2);
            if (iChara == null || !iChara.isLiving) 
            {
                return;
            }
            // A hit counts as frontal when the attacker is on the side the character faces. For
            // example, an attacker at x 5 with the character at x 3 facing right (faceRate 1)
            // qualifies.
            bool hitFromRight = iChara.transform.position.x > base.chara.transform.position.x;
            if ((hitFromRight && base.chara.faceRate == 1) || (!hitFromRight && base.chara.faceRate == -1))
            {
                // Blocking happens in Shield, or in ShieldBreak while no shieldWasHit window is
                // open, so one rush can absorb at most one hit.
                if (base.chara.CheckAniName("Shield") || (base.chara.CheckAniName("ShieldBreak") && !this.shieldWasHit))
                {
                    // A block during ShieldBreak halts the rush by clearing F entries and opens
                    // only a 1.5 s bonus window; a block in Shield opens a 5 s window.
                    if (!base.chara.CheckAniName("Shield"))
                    {
                        F.RemoveAllF(base.chara.transform);
                        shieldWasHitCdTimer.cdTime = 1.5f;
                    }
                    else
                    {
                        shieldWasHitCdTimer.cdTime = 5f;
                    }
                    // The blocked value is added to sp and subtracted from shield, and shield is
                    // clamped at 0. A hit of 30 against shield 20 leaves 0 and adds 30 sp.
                    base.chara.info.sp += hitValue;
                    if (base.chara.CheckAniName("Shield")) 
                    {
                        this.shieldBarCtl.rate = base.chara.info.shieldRate;
                        this.shieldBarCtl.alpha = 1f;
                        this.shieldBarAlphaTimer.timer = 0f;
                    }
                    base.chara.info.shield -= hitValue;
                    if (base.chara.info.shield < 0f)
                    {
                        base.chara.info.shield = 0f;
                    }
                    // Overwriting parameter 2 with 0 means anything reading the hit value after
                    // this handler sees 0 instead of the original amount.
                    eventInfo.SetParams(2, 0f);
                    if (base.chara.CheckAniName("Shield"))
                    {
                        // An emptied shield plays ShieldBroken with ReactionForce until "end", and
                        // its effect and sound run at their events. A shield that survives plays
                        // the back-to-hit reaction instead.
                        if (base.chara.info.shield == 0f)
                        {
                            base.chara.specialStatus = CharaCtl.SpecialStatus.ReactionForce;
                            base.chara.UnSamePlay("ShieldBroken");

                            base.chara.aniPlayer.AddEvent(new EventInfo((e) =>
                                {
                                    EffectCtl.Create(base.chara.transform, base.chara.indicatorTrs.localPosition, "ParSys/ShieldBroken");
                                }, name: "effect"));
                            base.chara.aniPlayer.AddEvent(new EventInfo((e) =>
                            {
                                base.chara.specialStatus = CharaCtl.SpecialStatus.None;
                            }, name: "end"));

                            base.chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                            {
                                Game.PlaySound("ShieldBreak", "wav", base.chara.transform.position, 0.5f, 1f);
                            }, name: "snd"));
                        }
                        else
                        {
                            EffectCtl.Create(base.chara.transform, base.chara.indicatorTrs.localPosition, "ParSys/ShieldHit");
                            base.chara.UnSamePlay("Shield", "back", "hit");
                            Game.PlaySound("ShieldHit", "wav", base.chara.transform.position, 0.5f, 0.7f);
                        }
                    }
                    else
                    {
                        EffectCtl.Create(base.chara.transform, base.chara.indicatorTrs.localPosition, "ParSys/ShieldHit");
                        Game.PlaySound("ShieldHit", "wav", base.chara.transform.position, 0.5f, 0.7f);
                    }
                    // With a knife worn, a red-blue after-image marks the bonus window. Its
                    // duration is the window length just chosen.
                    if (base.chara.lastWepon != null)
                    {
                        if (base.chara.lastWepon.wpType == CharaCtl.WeponType.Knife)
                        {
                            this.shieldWasHitEventCtl = AfterImageCtl.CreateCircleEffect(base.chara.transform, Color.red, Color.blue, this.shieldWasHitCdTimer.cdTime, 0.05f, 0.25f);
                        }
                    }
                    // Sets the shared window flag and every per-action copy, then restarts the
                    // window timer. Each action listed in the fields clears only its own copy when
                    // used.
                    this.shieldWasHit = true;
                    this.shieldWasHitJumpAtk2 = this.shieldWasHitSplitGrd = this.shieldWasHitShieldBreak = this.shieldWasHitShieldBreakAir = true;
                    this.shieldWasHitCdTimer.timer = 0;
                    base.chara.aniPlayer.speed = 1;

                    //修改F的绑定为null，避免跳跃时飞溅
                    var fs = F.GetFList(iChara.gameObject);
                    // Each of the attacker's F entries has its x reversed and halved and its bind
                    // cleared. An entry (6, 2, 0) becomes (-3, 2, 0), so the attacker bounces back
                    // off the shield.
                    if (fs != null)
                    {
                        for (int i = 0; i < fs.Count; i++)
                        {
                            fs[i].f = new Vector3(-fs[i].f.x * 0.5f, fs[i].f.y, fs[i].f.z);
                            fs[i].bind = null;
                        }
                    }
                    // A flying attacker is knocked out of the air: Dizzy for 5, hit state, and the
                    // air or ground hit animation depending on airState.
                    if (iChara.info.fly)
                    {
                        BuffCtl.Create(iChara, "Dizzy", 1, 5);
                        iChara.hitState = true;
                        iChara.aimMove.move = false;
                        if (iChara.airState)
                        {
                            iChara.PlayHitAir();
                        }
                        else
                        {
                            iChara.PlayHit(true);
                        }
                    }
                }
            }
            // Every hit from a living attacker, blocked or not, pauses shield regeneration. cdTime
            // is set after Use, so the length depends on whether the shield is now empty: 6 s if
            // so, 3 s otherwise.
            this.lockShieldRecovery = true;
            this.lockShieldRecoveryTimer.Use();
            if (base.chara.info.shield == 0)
            {
                this.lockShieldRecoveryTimer.cdTime = 6;
            }
            else
            {
                this.lockShieldRecoveryTimer.cdTime = 3;
            }
        }

        protected override void OnAtkEndEvent(EventInfo eventInfo)
        {
        }

        /// <summary>
        /// Per-frame update. It refreshes the bar, runs base.OnUpdate, handles the regeneration
        /// lock and bar colours, and regenerates the shield. Then, unless the character is in a
        /// control state or its animation is locked, it expires the shieldWasHit window and turns
        /// player input into actions.
        /// </summary>
        protected override void OnUpdate()
        {
            this.shieldBarCtl.rate = base.chara.info.shieldRate;

            // Renewing the guard cooldown before base.OnUpdate means any action chosen there
            // already sees this frame's canUse.
            this.toShiledTimer.Renew();
            base.OnUpdate();
            // While regeneration is locked, the lock ends once its timer is ready. The bar's first
            // gradient colour and background drift toward red for an empty shield and toward
            // orange otherwise. A factor of RealDeltaTime * 5 closes about 8% of the gap per frame
            // at 60 fps.
            if (lockShieldRecovery)
            {
                lockShieldRecoveryTimer.Renew();
                if (lockShieldRecoveryTimer.canUse)
                {
                    lockShieldRecovery = false;
                    lockShieldRecoveryTimer.Use();
                }
                if (base.chara.info.shieldRate == 0)
                {
                    this.shieldBarCtl.gradientColors[0] = Color.LerpUnclamped(this.shieldBarCtl.gradientColors[0], Color.red, Game.RealDeltaTime() * 5);
                    this.shieldBarCtl.backGroundImage.color = this.shieldBarCtl.gradientColors[0];
                }
                else
                {
                    this.shieldBarCtl.gradientColors[0] = Color.LerpUnclamped(this.shieldBarCtl.gradientColors[0], new Color(1, 0.5f, 0), Game.RealDeltaTime() * 5);
                    this.shieldBarCtl.backGroundImage.color = this.shieldBarCtl.gradientColors[0];
                }
            }
            else
            {
                // Without the lock, the bar fades only once its 2 s timer has run out and the
                // shield is full. It drifts back to white on black, and alpha drops by
                // RealDeltaTime per frame, so from 1 to 0 in about a second.
                this.shieldBarAlphaTimer.Renew();
                if (this.shieldBarAlphaTimer.canUse && base.chara.info.shieldRate == 1)
                {
                    this.shieldBarCtl.gradientColors[0] = Color.LerpUnclamped(this.shieldBarCtl.gradientColors[0], Color.white, Game.RealDeltaTime() * 5);
                    this.shieldBarCtl.backGroundImage.color = Color.LerpUnclamped(this.shieldBarCtl.backGroundImage.color, Color.black, Game.RealDeltaTime() * 5);
                    if (this.shieldBarCtl.alpha > 0f)
                    {
                        this.shieldBarCtl.alpha -= Game.RealDeltaTime();
                    }
                }
            }
            // Regeneration adds RealDeltaTime * shieldRevSpeed per frame, for example 0.16 at 10
            // per second and 60 fps. Any overshoot past maxShield is snapped back on the next
            // frame.
            if (base.chara.info.shield < base.chara.info.maxShield)
            {
                if (!this.lockShieldRecovery)
                {
                    base.chara.info.shield += Game.RealDeltaTime() * base.chara.info.shieldRevSpeed;
                }
            }
            else
            {
                base.chara.info.shield = base.chara.info.maxShield;
            }
            // Returning here also pauses expiry of the shieldWasHit window, so the bonus does not
            // run out while the character is controlled or animation-locked.
            if (base.chara.inControlState || base.chara.lockAniPlay)
            {
                return;
            }
            // When the window timer is ready, the shared flag clears. The per-action copies stay
            // set but are useless, because every action that reads one also checks shieldWasHit.
            if (this.shieldWasHit)
            {
                this.shieldWasHitCdTimer.Renew();
                if (this.shieldWasHitCdTimer.canUse)
                {
                    this.shieldWasHit = false;
                    this.shieldWasHitCdTimer.Use();
                   
                }
            }

            #region 按键检测

            // Input only applies to a non-AI character that exists, has a controller, and is
            // neither in hit state nor interacting.
            if (!base.aiControl && base.chara != null && !base.chara.hitState && base.chara.controler != null && !base.chara.interactiveState)
            {
                bool downHeld = false;
                // Down takes priority: while it is held, Jump is not checked, and a weapon key
                // still overrides Down further below.
                if (base.chara.controler.Key(KeyEnum.Down))
                {
                    downHeld = true;
                }
                else if (base.chara.controler.Key(KeyEnum.Jump))
                {
                    // Jump starts "跳跃" and resets actionIndex to 0, and weapon keys are not read
                    // that frame.
                    ExecuteAction("跳跃");
                    base.chara.actionIndex = 0;
                    return;
                }
                // WeponKeyDown yields -1 when no weapon key is pressed; an index past the end of
                // weponList is ignored.
                int needEquipIndex = base.chara.WeponKeyDown();
                if (needEquipIndex != -1 && needEquipIndex <= base.chara.weponList.Count - 1)
                {
                    // From the base state, actionCancel is opened so the swap below can proceed;
                    // otherwise a key pressed during an uncancelable action is dropped.
                    if (base.chara.inBaseState)
                    {
                        base.chara.actionCancel = true;
                    }
                    if (!base.chara.actionCancel)
                    {
                        return;
                    }
                    this.lastWpKeyEnum = base.chara.WpIndexToKeyEnum(needEquipIndex);
                    var equipInfo = base.chara.weponList[needEquipIndex];
                    // Every weapon key press removes the current weapon and wears the chosen one,
                    // even if it is the same. The model prefix and default Idle clip follow, and
                    // the UI slot and equip recall are updated.
                    if (base.chara.lastWepon != null)
                    {
                        base.chara.lastWepon.Remove(base.chara);
                    }
                    base.chara.lastWepon = equipInfo;
                    equipInfo.Wear(base.chara);
                    base.chara.modelPrefix = equipInfo.modelPrefix;
                    base.chara.aniPlayer.SetDefault(equipInfo.modelPrefix + "Idle");
                    if (base.chara.uiBindCtl != null)
                    {
                        base.chara.uiBindCtl.SwapWeponUI(needEquipIndex, equipInfo);
                    }
                    base.chara.WearEquipRecall(equipInfo);
                    // Resetting chargeLevel here means each charged sword attack starts from level
                    // 0.
                    this.chargeLevel = 0;
                    // Sword: on the ground, outside a jump, actionIndex 0, 1 or 2 picks "断刃斩",
                    // "上挑斩" or "裂地斩", and any other index does nothing. In the air at height 0.5
                    // or more, "空中坠击" is used.
                    if (equipInfo.wpType == CharaCtl.WeponType.Sword)
                    {
                        if (base.chara.ground && !this.jumpState)
                        {
                            switch (base.chara.actionIndex)
                            {
                                default:
                                    return;
                                case 0:
                                    ExecuteAction("断刃斩", false, 5, true);
                                    return;
                                case 1:
                                    ExecuteAction("上挑斩", false, 10, true);
                                    return;
                                case 2:
                                    ExecuteAction("裂地斩", false, 10, true);
                                    return;
                            }
                        }
                        else
                        {
                            if (base.chara.InAirHeight(0.5f))
                            {
                                ExecuteAction("空中坠击", false, 10, true);
                                return;
                            }
                        }
                    }
                    else if (equipInfo.wpType == CharaCtl.WeponType.Knife)
                    {
                        // Knife: on the ground actionIndex 0 to 3 picks "攻击1", "攻击2", "后跳斩" or
                        // "盾破反击". In the air "空中盾击" is used, the only air call passing false as
                        // the last argument along with "天魔脚".
                        if (base.chara.ground && !this.jumpState)
                        {
                            switch (base.chara.actionIndex)
                            {
                                default:
                                    return;
                                case 0:
                                    ExecuteAction("攻击1", false, 0, true);
                                    return;
                                case 1:
                                    ExecuteAction("攻击2", false, 0, true);
                                    return;
                                case 2:
                                    ExecuteAction("后跳斩", false, 5, true);
                                    return;
                                case 3:
                                    ExecuteAction("盾破反击", false, 20, true);
                                    return;
                            }
                        }
                        else
                        {
                            if (base.chara.InAirHeight(0.5f))
                            {
                                ExecuteAction("空中盾击", false, 10, false);
                                return;
                            }
                        }
                    }
                    else if (equipInfo.wpType == CharaCtl.WeponType.Dagger)
                    {
                        // Dagger: on the ground actionIndex 0 to 3 picks "影袭", "流影刃", "胧斩" or
                        // "霞斩"; in the air "天魔脚" is used.
                        if (base.chara.ground && !this.jumpState)
                        {
                            switch (base.chara.actionIndex)
                            {
                                default:
                                    return;
                                case 0:
                                    ExecuteAction("影袭", false, 5, true);
                                    return;
                                case 1:
                                    ExecuteAction("流影刃", false, 5, true);
                                    return;
                                case 2:
                                    ExecuteAction("胧斩", false, 10, true);
                                    return;
                                case 3:
                                    ExecuteAction("霞斩", false, 10, true);
                                    return;

                            }
                        }
                        else
                        {
                            if (base.chara.InAirHeight(0.5f))
                            {
                                ExecuteAction("天魔脚", false, 10, false);
                                return;
                            }
                        }
                    }
                }
                else if (downHeld)
                {
                    // Holding Down tries "盾防", passing 0 when already guarding or when
                    // actionCancel is closed and 10 otherwise. actionIndex resets to 0 only when
                    // the guard action runs.
                    if (ExecuteAction("盾防", false, base.chara.CheckAniName("Shield") || !base.chara.actionCancel ? 0 : 10))
                    {
                        base.chara.actionIndex = 0;
                        return;
                    }
                }
                else
                {
                    // With no relevant key held, "盾防解除" is tried every frame, so releasing Down
                    // drops the guard.
                    ExecuteAction("盾防解除", false, 0, true);
                }
            }

            #endregion
        }
    }
}
