/*
 * A short-lived turret: its hp drains every frame and a life bar shows what remains, so it expires
 * on its own. Its single action fires a forward arrow whenever AIMain's choice picks it. The bar
 * is registered with the current map node's object list, or the public list when there is none,
 * and is destroyed on death.
 */
using UnityEngine;

namespace S.AI
{
    public class CrossbowPlatform : AIMain
    {
        ValueBarCtl lifeTimeBarCtl;

        protected override void InfoInit()
        {
            // The bar follows the character's shape collider and starts fully visible.
            lifeTimeBarCtl = ValueBarCtl.Create("LifeBar");
            
            lifeTimeBarCtl.bindCtl.bind = chara.shapeCollider;
            lifeTimeBarCtl.alpha = 1;
            
            chara.info.hp = 20;
            chara.info.atk = 5;
            chara.info.atkSpeed = 2f;

            if(MapNodeCtl.preMapNode != null)
            {
                MapNodeCtl.preMapNode.allObjList.Add(lifeTimeBarCtl.gameObject);
            }
            else
            {
                MapNodeCtl.pubAllObjList.Add(lifeTimeBarCtl.gameObject);
            }
        }

        protected override void OnDeathEvent(EventInfo eventInfo)
        {
            Destroy(lifeTimeBarCtl.gameObject);
        }

        protected override void ActionInit()
        {
            // As the only action, its weight rate is 1, so it always passes the weight roll; it
            // needs base state, distance at most 5 and angle at most 50.
            AddActionInfo(new ActionInfo("攻击1", 1, 0, 0, 5, 50, () => { return chara.inBaseState; },
                               new EventInfo((e) =>
                               {
                                   chara.aniPlayer.Play(chara.ModAniName("Shoot"),0);
                                   chara.AddAtkBoxEvent("atk", "ParSys/Light", new Vector3(3, 0, 0), 0.5f, 0.3f, false, 0.1f);
                                   // Locks choice for 1 unit of task time so no new shot starts
                                   // before then, unless a hit clears the lock.
                                   ResetAndLockActTime(1);
                                   
                                   chara.aniPlayer.AddEvent(new EventInfo((_e) =>
                                   {
                                       CharaCtl.AtkBoxEventParamsInfo temp = new CharaCtl.AtkBoxEventParamsInfo("ParSys/Light");
                                       temp.hitAir = false;
                                       temp.force = new Vector3(5, 0, 0);
                                       temp.forceRate = 0.8f;
                                       temp.forceFaceByEnemy = false;

                                       var arrow = chara.AddArrowCtlEvent("Arrow", chara.indicatorTrs.position, temp);
                                       arrow.SetLifeTime(1);

                                       // The same handler serves scene collision and attack end:
                                       // it spawns a small spark at the invoke position and
                                       // destroys the arrow.
                                       EventInfo lineDestroy = new EventInfo((__e) =>
                                       {
                                           ArrowCtl temp1 = __e.GetParams<ArrowCtl>();
                                           EffectCtl.Create(__e.GetInvokeParams<Vector3>(), "ParSys/SparkSmall", 0);
                                           Destroy(temp1.gameObject);
                                       }, "",arrow);

                                       arrow.colliderCtl.onCollisionSceneObjEvent = lineDestroy;
                                       temp.onAtkEnd = lineDestroy;

                                       // Pushes the arrow along the facing direction with strength
                                       // 10.
                                       F.CreateF(arrow.transform, chara.faceRate * Vector3.right * 10, 1f, false);
                                   }, "shoot"));


                                   chara.aimMove.move = false;
                               })));
        }


        protected override void OnUpdate()
        {
            // Drains 5 hp per unit of Game.RealDeltaTime, so the 20 hp from InfoInit last 4 such
            // units.
            chara.info.hp -= Game.RealDeltaTime(true) * 5;
            lifeTimeBarCtl.rate = chara.info.hpRate;
            // Rotation is reset every frame before the base update.
            chara.transform.rotation = Quaternion.identity;
            
            base.OnUpdate();
        }
    }
}
