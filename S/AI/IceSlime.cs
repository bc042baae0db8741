/*
 * Defines an ice variant of the slime that reuses the slime's attack pattern but freezes whoever
 * it touches. Its stats are set in InfoInit. Frozen is applied in three ways: by the puddle left
 * on death, by the puddles dropped while it moves, and when its lunge attack ends. Every puddle
 * goes through CreateFluidTriggerCtl.
 */
using UnityEngine;

namespace S.AI
{
    public class IceSlime : Slime
	{
		//初始化
		protected override void InfoInit()
		{
			//基础信息
			chara.info.baseMovSpeed = 1.2f;
			// Same speed, turn time and reach as the plain slime, with higher attack, health and
			// gold.
			chara.info.converselyTime = 0.1f;
			//基础属性
			chara.info.atk = 4f;
			chara.info.def = 0f;
			//目标最后距离
			lastAimDistance = 1.2f;
			//血量
			chara.info.hp = chara.info.maxHp = 32f;
            //默认奖励
            chara.info.gold = 3;
		}
		//死亡事件
		protected override void OnDeathEvent(EventInfo eventInfo)
		{
			Game.PlaySound("SlimeDeath", "wav", chara.transform.position, 0.4f, 1.5f);
			// The death effect is placed one collider height above the collider's centre.
			EffectCtl.Create(chara.shapeCollider.bounds.center + chara.shapeCollider.bounds.size.y * Vector3.up, "ParSys/IceSlimeDeath");
			CreateFluidTriggerCtl();
		}
		//创建冰史莱姆的碰撞
		public void CreateFluidTriggerCtl()
		{
			//生成站撞
			Vector3 pos =
			chara.transform.position;
			// The puddle is pinned just above the ground whatever height the slime dies or moves
			// at.
			pos.y = 0.05f;
			FluidTriggerCtl.Create("IceSlimeLiquid", pos, 1f, new EventInfo(
				(___e) =>
				{
					var target = ___e.GetInvokeParams<CharaCtl>(3);
					// The team is captured when the puddle is created and passed as parameter 0.
					// Frozen then applies for three seconds only to characters of other teams.
					int team = ___e.GetParams<int>(0);
					if(target.info.team != team)
					{
						BuffCtl.Create(target, "Frozen", 1, 3f);
					}	
				}
				, $"", chara.info.team
				));
		}
		//受到攻击后事件
		protected override void OnHitEndEvent(EventInfo eventInfo)
		{
			Vector3 pos = eventInfo.GetParams<Vector3>(0);
			if (chara.shapeCollider != null)
			{
				//生成碰撞
				var eff = EffectCtl.Create(pos, "ParSys/IceSlimeLiquid");
				// The splash scales with the slime's collider width. For example, a width of 2
				// doubles the effect's default scale.
				eff.transform.localScale = eff.transform.localScale * chara.shapeCollider.bounds.size.x;
			}
        }
		//动作表初始化
		protected override void ActionInit()
		{
			//攻击1
			AddActionInfo(new AIMain.ActionInfo(
				$"攻击1", 0.05f + aiLevel * 0.02f, 0f, 0f, 1.3f, 20, 
				new AIMain.Condition(() =>
				{
					return chara.inBaseState;
				}),
				new EventInfo(e =>
				{
					//真实攻击力
					chara.info.atkRate = 1f;
					//攻击行为
					chara.aniPlayer.Play(chara.ModAniName("Atk"));
					chara.aniPlayer.AddEvent(new EventInfo(_e =>
					{
						Game.PlaySound("SlimeRun", "wav", chara.transform.position, 0.8f, 1f);
					},"snd"));
					//创建攻击碰撞
					CharaCtl.AtkBoxEventParamsInfo paramsInfo = new CharaCtl.AtkBoxEventParamsInfo("ParSys/SlimeStrike");
					//攻击间隔时间
					paramsInfo.sleepTime = 0.3f;
					//碰撞持续时间
					paramsInfo.boxTime = 0.2f;
					//触发攻击后的初始速度
					paramsInfo.force = new Vector3(3f, 0f, 0f);
					//双方互动时速度减免
					paramsInfo.forceRate = 0.5f;
					//触发攻击结束后
					paramsInfo.onAtkEnd = new EventInfo(_e =>
					{
						// Every character the attack box reaches when the attack ends is frozen
						// for five seconds. The plain slime's attack has no such callback.
						BuffCtl.Create(_e.GetInvokeParams<CharaCtl>(1), "Frozen", 1, 5f);
					});
					//增加攻击碰撞
					chara.AddAtkBoxEvent(paramsInfo);
					//新建移动
					chara.aniPlayer.AddEvent(new EventInfo(_e =>
					{
						if (enemy != null)
						{
							//面朝敌人
							FacingEnemy();
							//新的移动速度
							Vector3 newSpeed = chara.GetLocalDeltaVector(enemy,true);
							// On the "atkF" tag the slime turns to the enemy and lunges along the
							// normalized direction at 7 times its attack speed. The step is
							// skipped if the enemy is gone.
							chara.CreateNewF(newSpeed.normalized * 7f * chara.info.atkSpeed, 0.65f, true);
						}
					},"atkF"));
					//锁定移动
					chara.aimMove.move = false;
				})
			));
		}
		protected override void OnUpdate()
		{
			//AI行为
			base.OnUpdate();
			if (chara.inControlState || chara.lockAniPlay)
			{
				return;
			}



			// Drops a freezing puddle once per Move loop, on the frame matching the animation's
			// "ice" tag, so a moving ice slime leaves a trail.
			if (chara.CheckAniName("Move") && chara.aniPlayer.playFrame== chara.aniPlayer.GetTagTime("ice"))
			{
				CreateFluidTriggerCtl();
			}
		}
    }
}
