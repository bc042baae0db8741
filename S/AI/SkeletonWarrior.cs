/*
 * Defines a skeleton enemy on top of the AIMain base: InfoInit fixes its stats, ActionInfo entries
 * registered in ActionInit describe when each move may start, and each move's event plays an
 * animation and attaches named animation callbacks. Every registered move sets aimMove.move to
 * false so the character stops moving while the move plays. The jump move and the jump attack
 * chain: the jump freezes the animation in the air, and the jump attack only qualifies while the
 * Jump animation is playing and the character is off the ground. On death a sound plays and
 * DeathBreak runs.
 */
using UnityEngine;

namespace S.AI
{
    public class SkeletonWarrior : AIMain
    {
        protected override void InfoInit()
        {
            chara.info.baseMovSpeed = 2.2f;
            chara.info.converselyTime = 0.5f;

            chara.info.atk = 5;
            // Defence works out to 2.
            chara.info.def = 1+1;

            // Chained assignment starts the character at full health: hp and maxHp are both 50.
            chara.info.hp = chara.info.maxHp = 10 + 40;
            // The cast applies to atk before the division, so with atk 5 the integer division 5/3
            // gives 1 and gold becomes 2.
            chara.info.gold = (int)chara.info.atk/3+1;

            baseMoveType = BaseMoveType.RAN;

            // Appends to the existing tag, and the leading space separates the new word from the
            // earlier text.
            chara.charaTag += " Skeleton Soldier";
        }

        protected override void OnDeathEvent(EventInfo eventInfo)
        {
            Game.PlaySound("DeathBreak", "wav", chara.transform.position, 0.5f, 1.3f);
            DeathBreak();
        }

        protected override void ActionInit()
        {
            // The 2 to 3.5 distance band with a 35 degree angle makes this the mid-range attack;
            // 攻击3 covers the close range of 0 to 1.2.
            AddActionInfo(new ActionInfo(
                "攻击1",
                weight: 1,
                minHeight: 0,
                minDistance: 2,
                maxDistance: 3.5f,
                enemyAngle: 35f,
                condition: new(() => chara.inBaseState),
                eventInfo: new(new GeneralEvent(e =>
                {
                    // atkRate is set on each attack: 1.5 here and 1 for the other attacks.
                    chara.info.atkRate = 1.5f;
                    chara.aniPlayer.Play(chara.ModAniName("Atk"));
                    // Playback speed follows atkSpeed, so a faster attacker plays the whole swing
                    // faster.
                    chara.aniPlayer.speed = chara.info.atkSpeed;
                    chara.AddEffectEvent("effect", "ParSys/KnifeLight4", 1f);
                    chara.AddAtkBoxEvent("atk", "ParSys/Light", new Vector3(2, 0, 0), 0.5f, 0.15f, false, 0.1f);

                    // Each callback is registered under a name such as atkF or snd, and the
                    // animation player runs it under that name.
                    chara.aniPlayer.AddEvent(new(new GeneralEvent(_e => chara.aniPlayer.Code("fAdd 10 0 0 0.7")), "atkF"));
                    chara.aniPlayer.AddEvent(new(new GeneralEvent(_e => Game.PlaySound("Knife", "wav", chara.transform.position, 0.25f, chara.info.atkSpeed)), "snd"));
                    chara.aniPlayer.AddEvent(new(new GeneralEvent(_e => chara.aniPlayer.Code("speedRate 0.15")), "speedRate2"));
                    chara.aniPlayer.AddEvent(new(new GeneralEvent(_e =>
                    {
                        GameHelp.SetAbsParent(EffectCtl.Create(chara.transform, chara.indicatorTrs.localPosition, "ParSys/Crit").transform, chara.transform);
                        chara.aniPlayer.Code("speedRate 0.1");
                    }
                    ), "critEffect"));

                    chara.aimMove.move = false;
                }))));

            AddActionInfo(new ActionInfo(
                "攻击3",
                weight: 1,
                minHeight: 0,
                minDistance: 0f,
                maxDistance: 1.2f,
                enemyAngle: 15f,
                condition: new(() => chara.actionCancel && chara.CheckAniName("Atk2") || chara.inBaseState),
                eventInfo: new(new GeneralEvent(e =>
                {
                    chara.info.atkRate = 1f;
                    chara.aniPlayer.Play(chara.ModAniName("Atk3"));
                    chara.aniPlayer.speed = chara.info.atkSpeed;
                    chara.AddEffectEvent("effect", "ParSys/KnifeLight3", 1f);
                    chara.aniPlayer.AddEvent(new(new GeneralEvent(_e => Game.PlaySound("Knife", "wav", chara.transform.position, 0.3f, chara.info.atkSpeed - 0.1f)), "snd"));
                    chara.AddAtkBoxEvent("atk", "ParSys/Light", new Vector3(7, 2, 0), 0.65f, 0.3f, true, 0.25f);

                    chara.aimMove.move = false;
                }))));

            AddActionInfo(new ActionInfo(
                "跳跃攻击",
                weight: 1,
                minHeight: 0,
                minDistance: 0f,
                maxDistance: 3f,
                enemyAngle: 35f,
                condition: new(() => chara.actionCancel && chara.CheckAniName("Jump") && !chara.ground),
                eventInfo: new(new GeneralEvent(e =>
                {
                    chara.info.atkRate = 1f;
                    chara.aniPlayer.Play(chara.ModAniName("JumpAtk"));
                    chara.aniPlayer.speed = chara.info.atkSpeed;
                    chara.AddEffectEvent("effect", "ParSys/KnifeLight2", 1f);
                    chara.AddAtkBoxEvent("atk", "ParSys/Light", new Vector3(5, -6, 0), 0.9f, 0.2f, true, 0.2f);

                    chara.aniPlayer.AddEvent(new(new GeneralEvent(_e => Game.PlaySound("Knife", "wav", chara.transform.position, 0.2f, chara.info.atkSpeed - 0.1f)), "snd"));

                    chara.aimMove.move = false;
                })))
            );

            AddActionInfo(new ActionInfo(
                "跳跃",
                weight: 1,
                minHeight: 0,
                minDistance: 1f,
                maxDistance: 3f,
                enemyAngle: 35f,
                condition: new(() => !chara.fLockState && chara.ground && !chara.CheckAniName("Jump") && enemy != null && !enemy.ground && (chara.inBaseState || chara.actionCancel)),
                eventInfo: new(new GeneralEvent(e =>
                {
                    FacingEnemy();

                    chara.aniPlayer.Play(chara.ModAniName("Jump"));
                    // The jump plays at a fixed speed of 1 and ignores atkSpeed.
                    chara.aniPlayer.speed = 1f;

                    chara.aniPlayer.AddEvent(new(new GeneralEvent(_e =>
                    {
                        chara.hitState = false;
                        chara.CreateNewF(new(0, 4.5f, 0), 0.9f);
                        // SetY zeroes the height of the enemy position before it is passed to Aim.
                        chara.aimMove.Aim(GameHelp.SetY(enemy.transform.localPosition, 0), true, true);
                        Game.PlaySound("JumpUp", "wav", chara.transform.position, 0.1f, 0.6f);
                    }
                    ), "beginJump"));
                    // Speed 0 holds the animation at jumpUp, so Jump stays the current animation
                    // and the jump attack can qualify.
                    chara.aniPlayer.AddEvent(new(new GeneralEvent(_e => chara.aniPlayer.speed = 0), "jumpUp"));
                    chara.aimMove.move = false;
                }))
                ));
        }

        protected override void OnUpdate()
        {
            // The base class does the per-frame AI work first.
            base.OnUpdate();
            if (!chara.inControlState && chara.lockAniPlay)
            {
                return;
            }
        }
    }
}
