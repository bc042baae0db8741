/*
 * A door hazard that sleeps after its start animation and, once its "state" AI parameter reads 1,
 * resumes the animation and stops living when it ends. OnUpdate does not call the base update, so
 * AIMain's measuring, movement and action choice never run.
 */
using UnityEngine;

namespace S.AI
{
    public class DoorSpike : AIMain
    {
        private enum State
        {
            Open,
            Close,
            None
        }

        CDTimer atkBackTimer = new CDTimer(1f);

        protected override void OnStart()
        {
            base.OnStart();

            // When the start animation ends, the door is put to sleep.
            chara.aniPlayer.startEndEvent = new EventInfo((_e) =>
            {
                chara.PlayAniSleepWithTag("Door", "start", "sleep");
            });
        }
        State actState;
        protected override void OnUpdate()
        {
            chara.transform.rotation = Quaternion.identity;
            {
                // actState defaults to Open, the first enum member; switching to Close makes the
                // trigger run only once.
                if (actState != State.Close)
                {
                    float state = 0;
                    if (chara.aiParamDic.TryGetValue("state", out state))
                    {
                        if (state == 1)
                        {
                            chara.aniPlayer.speed = 1f;
                            chara.aniPlayer.AddEvent(new EventInfo((e) =>
                            {
                                // When the resumed animation reaches its "end" event, the door
                                // stops living.
                                chara.isLiving = false;
                            }, "end"));

                            actState = State.Close;
                        }
                    }
                }
            }
        }
    }
}
