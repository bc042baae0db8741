/*
 * Drives a ghost enemy that keeps switching between being hidden and being able to attack. OnStart
 * sets its stats, and ActionInit registers three actions: vanishing, firing a homing wildfire
 * projectile, and calling down lightning. Both attacks are allowed only while canAtk is set.
 * canAtk is shared with OnUpdate, which flips it each time goneTimer comes off cooldown. Taking a
 * hit can also queue the vanish action by name.
 */
using UnityEngine;

namespace S.AI
{
    public class Ghost : AIMain
    {
        /// <summary>
        /// Period of the hide/attack toggle in OnUpdate. ActionInit overwrites it from aiLevel, and
        /// the vanish action restarts it.
        /// </summary>
        CDTimer goneTimer = new CDTimer(5f);

        /// <summary>
        /// Gates both attack actions. Only OnUpdate changes it: true after reappearing, false while
        /// hidden.
        /// </summary>
        bool canAtk = true;

        //初始化
        protected override void OnStart()
		{
			//继承基础
			base.OnStart();
			//基础信息
			chara.info.baseMovSpeed = 1.2f;
			chara.info.converselyTime = 1f;
			//基础属性
			chara.info.atk = 3f;
			chara.info.def = 0f;
			//目标最后距离
			lastAimDistance = 4f;
			//血量
			chara.info.hp = chara.info.maxHp = 40f;
            //默认奖励
            chara.info.gold = 5;
		}
		//死亡事件
		protected override void OnDeathEvent(EventInfo eventInfo)
        {
            // On death it only calls DeathBreak; no other death handling is added here.
            DeathBreak();
		}
        //受到攻击后事件
        protected override void OnHitEndEvent(EventInfo eventInfo)
        {
            // The base handling runs first. There is then a 20% chance to queue the action named
            // 消失 through AddMainActionInfo.
            base.OnHitEndEvent(eventInfo);
            //几率隐身
            if (GameHelp.RanRate(0.2f)) { AddMainActionInfo("消失"); return; }
        }
        //动作表初始化
        protected override void ActionInit()
        {
            // Higher AI levels toggle faster. For example, aiLevel 2 gives 5 - 1 = 4 seconds
            // between toggles.
            goneTimer.cdTime = 5f - aiLevel * 0.5f;
			//消失
			AddActionInfo(new AIMain.ActionInfo(
				$"消失", 0.00f, 0f, 0f, 2f, 180f,
				new AIMain.Condition(() =>
				{
					// Only checks inBaseState, so the ghost can vanish even while canAtk is false.
					return chara.inBaseState;
				}),
				new EventInfo(e =>
				{
                    chara.Gone(3f);
                    // Using the timer here restarts the OnUpdate toggle cycle, so it does not fire
                    // again right after this action.
                    goneTimer.Use();
				})
			));
			//发射鬼火
			AddActionInfo(new AIMain.ActionInfo(
				$"发射鬼火", 4f, 0f, 0f, 4f, 80f,
				new AIMain.Condition(() =>
				{
					return chara.inBaseState && canAtk;
				}),
				new EventInfo(e =>
				{
					//真实攻击力
					chara.info.atkRate = 1f;
					//攻击行为
					chara.aniPlayer.Play(chara.ModAniName("Atk2"));
					// The projectile is spawned on the animation's "atk" tag rather than right
					// away, so it leaves on the matching frame of Atk2.
					chara.aniPlayer.AddEvent(new EventInfo(_e =>
					{
						//防止敌人被杀导致空指向报错
						if (enemy == null) { return; }
						//攻击参数
						CharaCtl.AtkBoxEventParamsInfo paramsInfo = new CharaCtl.AtkBoxEventParamsInfo("ParSys/Strike");
						//不伤害飞行单位
						paramsInfo.hitAir = false;
						//击退速度
						paramsInfo.force = new Vector3(2f, 0f, 0f);
						//双方互动时速度减免
						paramsInfo.forceRate = 0.8f;

						Vector3 endPos = GameHelp.SetY(enemy.shapeCollider.center,0f) ;

						//生成箭矢
						var arrow = chara.AddArrowCtlEvent("Wildfire", chara.indicatorTrs.position, paramsInfo);
						//箭矢碰撞
						arrow.onCollisionEvent = new EventInfo(____e =>
						{
                            //碰撞到的角色
                            CharaCtl targetChara = ____e.GetInvokeParams<CharaCtl>(3);
							// Hitting a character on the same team does nothing. The projectile is
							// removed only when it touches a character of another team.
							if(targetChara != null && targetChara.info.team != chara.info.team)
							{
                                EffectCtl.Create(____e.GetInvokeParams<Vector3>(0), "ParSys/WildfireBreak");
                                Destroy(____e.GetParams<ArrowCtl>(0).gameObject);
                            }
							
						},$"",arrow);
						// The break effect also plays wherever the projectile ends without a hit,
						// at the position passed to the end event.
						arrow.onEndEvent = new EventInfo(____e => {
                            EffectCtl.Create(____e.GetInvokeParams<Vector3>(0), "ParSys/WildfireBreak");
                        });
						// After one second the projectile is re-aimed at the enemy's current
						// collider and given a three-second lifetime. Both the enemy and the
						// projectile are checked for null first, because either may be gone by
						// then.
						GameManager.AddTask(1f, new EventInfo(___e =>
						{
							//防止敌人被杀导致空指向报错
							if (enemy == null) { return; }
							//获取箭实例
							var arrowIns = ___e.GetParams<ArrowCtl>(0);
							var pos = ___e.GetParams<Vector3>(1);
							//防止箭实例为空导致空指向报错
							if (arrowIns == null) { return; }
							arrowIns.NewAim(enemy.shapeCollider, 5f, 0.5f);
							arrowIns.SetLifeTime(3f);

						},$"", arrow, endPos),true);
					}, "atk"));
					//锁定移动
					chara.aimMove.move = false;
				})
			));
			//召唤雷电
			AddActionInfo(new AIMain.ActionInfo(
				$"召唤雷电", 1f, 0f, 2f, 6f, 180f,
				new AIMain.Condition(() =>
				{
					// Same gate as the wildfire action: the ghost must be in its base state and in
					// the attack phase.
					return chara.inBaseState && canAtk;
				}),
				new EventInfo(e =>
				{
					//真实攻击力
					chara.info.atkRate = 3f;
					//攻击行为
					chara.aniPlayer.Play(chara.ModAniName("Atk"));
					// The strike position is captured when the "atk" tag fires and flattened to
					// the ground. A warning effect marks it for one second, so the enemy can step
					// out before the hit lands.
					chara.aniPlayer.AddEvent(new EventInfo(_e =>
					{
						//防止敌人被杀导致空指向报错
						if (enemy == null) { return; }
						//落雷位置
						Vector3 thunderPos = GameHelp.SetY(enemy.transform.position, 0f);
						EffectCtl.Create(thunderPos, "EarlyWarning");
						GameManager.AddTask(1f, new EventInfo(__e =>
						{
							// The delayed task can run after this ghost is gone, so it returns
							// early when chara is null.
							if (chara == null) { return; }
							Vector3 pos = __e.GetParams<Vector3>(0);
							EffectCtl.Create(pos, "ParSys/ThunderBreak");
							//攻击参数
							CharaCtl.AtkBoxEventParamsInfo paramsInfo = new CharaCtl.AtkBoxEventParamsInfo("ParSys/Strike");
							//攻击间隔时间
							paramsInfo.sleepTime = 0.3f;
							//碰撞持续时间
							paramsInfo.boxTime = 0.2f;
							paramsInfo.hitAir = true;
							//击退速度
							paramsInfo.force = new Vector3(3f, 8f, 0f);
							// The 100-unit tall box makes the strike reach the whole column above
							// the marked point, and hitAir lets it hit airborne targets too.
							paramsInfo.forceFaceByEnemy = true;
							//双方互动时速度减免
							paramsInfo.forceRate = 0.8f;
							//增加攻击碰撞
							chara.AddAtkBoxEvent(pos, new Vector3(0.5f, 100f, 0.5f), paramsInfo).transform.position = pos;
						}, $"", thunderPos), true);
					}, "atk"));
					//锁定移动
					chara.aimMove.move = false;
				})
			));
		}
        protected override void OnUpdate()
        {
            base.OnUpdate();

            // Reappearing happens as soon as the ghost is hidden but no longer in its base state.
            // Reappearing also re-enables attacks.
            if (chara.goneState && !chara.inBaseState)
            {
                chara.Show(2f);
                canAtk = true;
            }
            //受到控制或被锁动作时禁止AI行为
            if (chara.inControlState || chara.lockAniPlay) { return; }

			goneTimer.Renew();
            // Each time the cooldown is ready, the phase flips. If attacks are allowed, the ghost
            // hides for two seconds and disables attacks; otherwise it only re-enables attacks.
            // The timer is then restarted.
            if(goneTimer.canUse)
            {
                if(canAtk)
                {
                    chara.Gone(2f);
                    canAtk = false;
                }
                else
                {
                    canAtk = true;
                }
                goneTimer.Use();
            }
        }
    }
}
