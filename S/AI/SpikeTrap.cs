/*
 * Runs a spike trap that strikes when something steps close, or on its own in auto mode. A
 * three-state field keeps a new strike from being queued while one is pending or playing. AtkEvent
 * schedules the strike, and after the animation's "end" tag plus waitTime the trap is armed again.
 * Its attack box can hit teammates too.
 */
using UnityEngine;

namespace S.AI
{
	public class SpikeTrap : AIMain
	{
		bool autoAtk = false;

		float waitTime = 0.5f;

		private State atkState = State.Ready;
		enum State
		{
			Atk,
			Back,
			Ready,
		}

		//初始化
		protected override void OnStart()
		{
			//继承基础
			base.OnStart();
			//基础属性
			chara.info.atk = 10f;
			//不能攻击敌人就默认玩家
			enemyDistance = float.MaxValue;


			//检查开始标记
			string startTagValue = GetStartTagValue("AutoAtk");
			// A non-empty AutoAtk start tag turns on auto mode and is parsed as the wait time. If
			// parsing fails, TryParse leaves waitTime at 0.
			if (startTagValue != "")
			{
				autoAtk = true;
				float.TryParse(startTagValue,out waitTime);
			}
		}
		//攻击结束事件
		protected override void OnAtkEndEvent(EventInfo eventInfo)
		{
			// Applies Bleedy for five seconds only when the value in parameter 2 is above zero.
			if (eventInfo.GetParams<float>(2) > 0f)
			{
				BuffCtl.Create(eventInfo.GetParams<CharaCtl>(1), "Bleedy", 1, 5f);
			}
		}
		void AtkEvent()
		{
			//等待
			GameManager.AddTask(autoAtk ? 0f : waitTime, new EventInfo(_e => {
				chara.aniPlayer.Play("Atk");
				CharaCtl.AtkBoxEventParamsInfo paramsInfo = new CharaCtl.AtkBoxEventParamsInfo("ParSys/Light");
				paramsInfo.hitAir = true;
				paramsInfo.force = new Vector3(2, 4, 0);
				paramsInfo.forceRate = 0.8f;
				paramsInfo.forceFaceByEnemy = true;
				paramsInfo.boxTime = 0.2f;
				paramsInfo.canAtkTeammate = true;
				paramsInfo.hitSleepRateSelf = 0f;
				chara.AddAtkBoxEvent(paramsInfo);
				//复苏时间
				chara.aniPlayer.AddEvent(new EventInfo(e => {
					GameManager.AddTask(waitTime, new EventInfo(__e => {
						atkState = State.Ready;
					}), true);
				}, $"end"));
			}), true);
			// Set right away, before the delayed strike runs, so OnUpdate stops starting new
			// strikes until the recovery task sets Ready again.
			atkState = State.Atk;
		}

		protected override void OnUpdate()
		{
			// Rotation is reset every frame, so the trap never turns to face a target.
			chara.transform.rotation = Quaternion.identity;
			//AI行为
			base.OnUpdate();
			//受到控制或被锁动作时禁止AI行为
			if (chara.inControlState || chara.lockAniPlay) { return; }

			if (aiControl && atkState == State.Ready)
			{
				if (autoAtk)
				{
					AtkEvent();
					return;
				}
				// A team 1 trap fires only for an enemy within 0.25. A team 2 trap also fires for
				// a nearby teammate.
				if ((
					(enemy != null && chara.info.team == 1 && enemyDistance < 0.25f) 
					|| 
					((enemy != null && enemyDistance < 0.25f) || 
					recentTeammates != null && teammatesDistance < 0.25f) && chara.info.team == 2
					))
				{
					AtkEvent();					
				}
			}
		}
    }
}
