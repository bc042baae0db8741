/*
 * Controls a vine that grabs whatever comes within reach. Once something is close enough, it plays
 * its Bound animation. On the "bound" tag it opens a short collision box that binds targets for
 * three seconds, and on the "sleep" tag it freezes the animation, then plays it backwards.
 * hasEnemy links the two tags: the collision callback sets it, and the sleep handler reads it to
 * decide whether to hold for three seconds before retracting. Binds it creates are kept so they
 * can be removed when the vine dies.
 */
using System.Collections.Generic;
using UnityEngine;

namespace S.AI
{
	public class Vine : AIMain
	{
		/// <summary>
		/// Set when the grab box touches something, and cleared when the sleep handler schedules
		/// the delayed retract.
		/// </summary>
		private bool hasEnemy = false;

		CDTimer atkBackTimer = new CDTimer(3f);

		CDTimer willAtkTimer = new CDTimer(0.05f);

		/// <summary>
		/// Holds every Bound buff this vine has applied, so OnDeathEvent can destroy them.
		/// </summary>
		List<BuffCtl> buffCtlList = new List<BuffCtl>();

		State atkState = State.Ready;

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
			chara.info.atk = 5f;
			//血量
			chara.info.hp = chara.info.maxHp = 15f;
			// 检查默认动画是否存在 存在则改变 主进程早已运行 导致默认id结算已经完成 需自行处理
			chara.aniPlayer.Play(chara.ModAniName("Idle"));
		}
		//死亡事件
		protected override void OnDeathEvent(EventInfo eventInfo)
		{
			foreach (var buff in buffCtlList)
			{
				// Removing the binds on death frees anyone still held by this vine.
				Destroy(buff);
			}
		}
		//攻击结束事件
		protected override void OnAtkEndEvent(EventInfo eventInfo)
		{
			BuffCtl.Create(eventInfo.GetParams<CharaCtl>(1), "Bleedy", 1, 5f);
		}

		protected override void OnUpdate()
		{
			//AI行为
			base.OnUpdate();
			//受到控制或被锁动作时禁止AI行为
			if (chara.inControlState || chara.lockAniPlay) { return; }

			if (aiControl)
			{
				// A team 1 vine reacts only to enemies. A team 2 vine also reacts to teammates,
				// with a threshold of 0.01.
				if((
					(chara.info.team == 1 && enemyDistance <0.01f)
					||
					(chara.info.team == 2 && (enemyDistance < 0.01f || teammatesDistance < 0.01f))
					))
				{

					// Skipped while Bound is already playing, so staying in range does not restart
					// the grab or stack its events.
					if (!chara.CheckAniName("Bound"))
					{
						chara.aniPlayer.Play(chara.ModAniName("Bound"));
						chara.aniPlayer.AddEvent(new EventInfo(_e =>
						{
							// The animation pauses at the "sleep" tag. If something was caught, it
							// holds for three seconds, then reverses and clears its events;
							// otherwise it reverses at once.
							chara.aniPlayer.speed = 0f;
							if (hasEnemy)
							{
                                GameManager.AddTask(3f, new EventInfo(e =>
                                {
                                    chara.aniPlayer.speed = -1f;
                                    chara.aniPlayer.ClearAllEvent();
                                }, "", enemy), true);
                                hasEnemy = false;
							}
							else
							{

                                chara.aniPlayer.speed = -1f;
                                chara.aniPlayer.ClearAllEvent();
                            }
						}, "sleep"));
						chara.aniPlayer.AddEvent(new EventInfo(_e =>
						{
							// The grab box copies the shape collider's local position and scale,
							// lasts 0.1, and is attached to the vine's transform.
							chara.AddCollisionBoxEvent(chara.shapeCollider.transform.localPosition,
							chara.shapeCollider.transform.localScale, 
							new EventInfo(e =>
							{
								hasEnemy = true;
								CharaCtl otherChara = (CharaCtl)e.GetInvokeParams(3);
								if(otherChara != null)
								{
								

									// A team 1 vine binds only characters from other teams; a team
									// 2 vine binds anyone it touches.
									if ((chara.info.team == 1 && chara.info.team != otherChara.info.team)
										||
										(chara.info.team == 2))
									{
										buffCtlList.Add(BuffCtl.Create(otherChara, "Bound", 1, 3f));
									}
								}
							}), null, 0.1f, chara.transform);
						}, "bound"));
					}
				}
			}
		}
	}
}
