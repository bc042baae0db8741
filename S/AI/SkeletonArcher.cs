/*
 * Defines a ranged skeleton AI with a bow shot and a weaker melee swing. OnStart sets its stats
 * and random movement, and ActionInit registers both actions. The shot takes the enemy offset when
 * the action starts and uses it when the animation's "shoot" event creates the arrow.
 */
using UnityEngine;

namespace S.AI
{
    public class SkeletonArcher : AIMain
    {
        protected override void OnStart()
        {
            base.OnStart();
            chara.info.baseMovSpeed = 2.3f;
            chara.info.converselyTime = 0.5f;
            chara.info.atk = 5.0f;                    // 初始化攻击力
            chara.info.def = 1.0f;                    // 初始化防御力
            lastAimDistance = 4.5f;
            chara.info.hp = chara.info.maxHp = 45.0f;     // 初始化血量
            chara.info.gold = 2;                        // 初始化金钱掉落
            baseMoveType = BaseMoveType.RAN;
            chara.charaTag += " Skeleton Soldier";
        }
        protected override void OnDeathEvent(EventInfo eventInfo)
        {
            Game.PlaySound("DeathBreak", "wav", chara.transform.position, 0.5f, 1.3f);
            DeathBreak();
        }
        protected override void ActionInit()
        {
            // The shot and the swing can both start only from the base state.
            AddActionInfo(new ActionInfo("攻击1", 1f, 0f, 2f, 4.5f, 50, delegate () { return chara.inBaseState; },
            new EventInfo(delegate (EventInfo e)
            {
                chara.info.atkRate = 1;
                FacingEnemy();
                // Offset to the enemy, taken when the action starts and passed into the "shoot"
                // event. The arrow is aimed at where the enemy was then, not where it is at
                // release.
                Vector3 localDelta = chara.GetLocalDeltaVector(enemy, true);
                chara.aniPlayer.Play(chara.ModAniName("Shoot"));
                chara.AddAtkBoxEvent("atk", "ParSys/Light", new Vector3(3, 0, 0), 0.5f, 0.30f, false, 0.10f);
                ResetAndLockActTime(1f);
                chara.aimMove.move = false;
                chara.aniPlayer.AddEvent(new EventInfo(delegate (EventInfo _e)
                {
                    CharaCtl.AtkBoxEventParamsInfo info = new CharaCtl.AtkBoxEventParamsInfo("ParSys/Light");
                    info.hitAir = false;
                    info.force = new Vector3(2, 0, 0);
                    info.forceRate = 0.8f;
                    ArrowCtl eff = chara.AddArrowCtlEvent("Arrow", chara.indicatorTrs.position, info, true);
                    eff.SetLifeTime(1.0f);
                    // One handler serves both a scene collision and the end of the attack. It
                    // spawns sparks at the invoke position and destroys the arrow it received as
                    // parameter 0.
                    EventInfo hitEvent = new EventInfo(delegate (EventInfo ___e)
                    {
                        ArrowCtl __eff = ___e.GetParams<ArrowCtl>(0, true);
                        EffectCtl.Create(___e.GetInvokeParams<Vector3>(0, true), "ParSys/SparkSmall");
                        GameObject.Destroy(__eff.gameObject);
                    }, "", eff);
                    eff.colliderCtl.onCollisionSceneObjEvent = hitEvent;
                    info.onAtkEnd = hitEvent;
                    Vector3 enemyDelta = _e.GetParams<Vector3>(0, true);
                    chara.FacingPosition(chara.transform.position + enemyDelta);
                    // The vector passed is the stored offset scaled by 2.5 plus 2 upward: an
                    // offset of (4,0,0) gives (10,2,0).
                    F.CreateF(eff.transform, enemyDelta * 5 * 0.5f + Vector3.up * 2, 1);
                }, "shoot", localDelta));
                chara.aimMove.move = false;
            })));
            AddActionInfo(new ActionInfo("攻击2", 1f, 0f, 0f, 1.2f, 35, delegate () { return chara.inBaseState; },
           new EventInfo(delegate (EventInfo e)
           {
               chara.info.atkRate = 0.50f;
               chara.aniPlayer.Play(chara.ModAniName("Atk"));
               chara.aniPlayer.speed = chara.info.atkSpeed;
               chara.AddEffectEvent("effect", "ParSys/HammerLight", 1);
               chara.AddAtkBoxEvent("atk", "ParSys/Light", new Vector3(10, 0, 0), 0.55f, 0.30f, false, 0.25f);
               chara.aimMove.move = false;
           })));
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
            if (chara.inControlState || chara.lockAniPlay)
                return;
        }
    }

}
