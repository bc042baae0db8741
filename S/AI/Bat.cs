/*
 * Flying enemy with one lunge attack: InfoInit sets its stats and a hover height of 1.8,
 * ActionInit registers the attack that AIMain's weighted choice triggers, OnUpdate turns gravity
 * off while it idles or moves near a living enemy, and death shatters its sprite with a sound.
 */
using UnityEngine;

namespace S.AI
{
    public class Bat : AIMain
    {
        protected override void InfoInit()
        {
            chara.info.fly = true;
            chara.info.baseMovSpeed = 1.3f;
            chara.info.converselyTime = 1;
            chara.info.atk = 6;
            chara.info.def = 1;
            nomalHeight = 1.8f;
            lastAimDistance = 1.5f;

            chara.info.hp = chara.info.maxHp = 30;
            chara.info.gold = 3;
        }

        protected override void OnDeathEvent(EventInfo eventInfo)
        {
            DeathBreak();
            Game.PlaySound("DeathBreak3", "wav", chara.transform.position, 0.4f, 1.6f);
        }

        protected override void ActionInit()
        {
            // As the only action, its weight equals maxWeight, so its weight rate is 1 and it
            // always passes the weight roll; it is chosen in base state with the enemy within
            // distance 5 and angle 50.
            AddActionInfo(new ActionInfo("攻击1", 0.05f+(aiLevel*0.02f), 0, 0, 5, 50, () => { return chara.inBaseState; },
                               new EventInfo((e) =>
                               {
                                   FacingEnemy();

                                   chara.aniPlayer.Play(chara.ModAniName("Atk"), 0);
                                   chara.AddAtkBoxEvent("atk", "ParSys/BatStrike", new Vector3(3, 0, 0), 0.5f, 0.1f, false, 0.3f);
                                   chara.aniPlayer.speed = chara.info.atkSpeed;
                                   // At the "atkF" animation event the bat dashes toward the enemy
                                   // and retargets its movement.
                                   chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                                   {
                                       if (enemy != null)
                                       {
                                           FacingEnemy();

                                           Vector3 temp = chara.GetLocalDeltaVector(enemy,false);
                                           // Dash speed is four times the distance, clamped to
                                           // 3..8, times atkSpeed: distance 0.5 gives 3, distance
                                           // 1 gives 4, and distance 3 gives 8.
                                           float sped = Mathf.Clamp(temp.magnitude * 4, 3, 8) * chara.info.atkSpeed;
                                           chara.CreateNewF(temp.normalized * sped, 0.88f);

                                           // Aims from where the dash will carry it, so it
                                           // recovers beside the enemy at height 1.8.
                                           aimPoint = enemy.GetAtkPoint(chara.transform.localPosition+(temp.normalized*sped), 1.5f, 45);
                                           aimPoint.y = 1.8f;

                                           chara.aimMove.Aim(aimPoint);
                                       }
                                       Game.PlaySound("BatAtkCry", "wav", chara.transform.position, 0.5f, GameHelp.Random(0.8f, 1.2f));
                                   }, "atkF"));

                                   // Stops aimMove so chasing does not fight the attack animation.
                                   chara.aimMove.move = false;
                               })));
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();

            if (chara.inControlState || chara.lockAniPlay)
            {
                return;
            }

            if (aiControl)
            {
                if (enemy != null)
                {
                    if (!chara.hitState)
                    {
                        if (chara.isLiving && enemy.isLiving)
                        {
                            if (chara.CheckAniName("Idle") || chara.CheckAniName("Move"))
                            {
                                // Gravity is never switched back on here.
                                chara.rigidbody.useGravity = false;
                            }
                        }
                    }
                }
            }
        }
    }
}
