/*
 * Exercises each monster type in a live battle: every test starts one with World.StartBattle,
 * spawns monsters at an x position, advances simulated time with Run and RunUntil, and checks
 * Amy's hp, buffs, gold, animation names and the effects left in the scene. Setting ai.aiControl
 * to false stops a monster's own decisions, so later changes can be put down to hits, buffs or
 * forced animations. ColliderCtl.Hit applies a hit directly, and its bool tells whether the hit
 * landed; the hit-rule and block tests rely on that.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class MonsterTests
{
    [Fact]
    public void SlimeLungesAndAmysKeysKillItForItsGoldLeavingASlowingPuddle()
    {
        CharaCtl amy = World.StartBattle();
        CharaCtl slime = World.Spawn("Slime", 1.5f);
        // The slime starts 1.5 away and must land its first hit within one second.
        Assert.True(World.RunUntil(() => amy.info.hp < amy.info.maxHp, 1));
        // The loss must equal 3 scaled by Amy's defence rate, to three decimals; with a defRate of
        // 0.2 that is 2.4.
        Assert.Equal(3 * (1 - amy.info.defRate), amy.info.maxHp - amy.info.hp, 3);
        World.Run(0.5f);
        // Half a second later Amy has been knocked back to negative x, away from the slime.
        Assert.True(amy.transform.position.x < 0);

        // With its AI off and only 5 hp left, the slime stops attacking, and one press of J is
        // expected to kill it.
        slime.ai.aiControl = false;
        slime.info.hp = 5;
        World.Run(1);
        World.Key(KeyCode.J);
        World.Run(0.5f);
        // Unity's overloaded equality reports the destroyed slime as null; it must also be gone
        // from charaList.
        Assert.True(slime == null);
        Assert.DoesNotContain(slime, CharaCtl.charaList);
        Assert.Equal(1, amy.info.gold);
        // The death leaves both a particle effect and a fluid trigger named SlimeLiquid; after a
        // wait, D is held for 0.4 s to walk Amy into it.
        Assert.True(World.All<EffectCtl>("ParSys/SlimeLiquid").Any());
        Assert.True(World.All<FluidTriggerCtl>("SlimeLiquid").Any());
        World.Run(0.5f);
        World.Key(KeyCode.D, 0.4f);
        // Slow must arrive within half a second and lower movSpeedRate below 1.
        Assert.True(World.RunUntil(() => World.HasBuff(amy, "Slow"), 0.5f));
        Assert.True(amy.info.movSpeedRate < 1);
    }

    [Fact]
    public void BatHoversWithoutGravityDivesAndShattersAtDeath()
    {
        CharaCtl amy = World.StartBattle();
        CharaCtl bat = World.Spawn("Bat", 8);
        World.Run(1.5f);
        // After 1.5 s the bat flies with gravity off, aims at height 1.8 and stays above 0.3.
        Assert.False(bat.rigidbody.useGravity);
        Assert.Equal(1.8f, bat.aimMove.aimPosition.y);
        Assert.True(bat.transform.position.y > 0.3f);
        Assert.True(World.RunUntil(() => amy.info.hp < amy.info.maxHp, 4));
        // A bat hit costs 6 scaled by the defence rate.
        Assert.Equal(6 * (1 - amy.info.defRate), amy.info.maxHp - amy.info.hp, 3);

        bat.info.hp = 1;
        // hitAir must be set, because without it Amy's hit on a flying bat does not land, as the
        // hit-rule test shows.
        var pars = new CharaCtl.AtkBoxEventParamsInfo { hitAir = true };
        Assert.True(ColliderCtl.Hit(amy, bat, pars, bat.transform.position));
        // One frame lets the death run; the bat must break into exactly three PartBreakCtl pieces
        // and pay 3 gold.
        World.Run(World.frame);
        Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<PartBreakCtl>().Length);
        Assert.Equal(3, amy.info.gold);
    }

    [Fact]
    public void RedBatsHitsMakeAmyBleed()
    {
        CharaCtl amy = World.StartBattle();
        CharaCtl bat = World.Spawn("RedBat", 3);
        // Bleedy must appear within 4 s of the red bat's attacks.
        Assert.True(World.RunUntil(() => World.HasBuff(amy, "Bleedy"), 4));
        Assert.True(amy.info.hp < amy.info.maxHp);
        // With the bat's AI off no new hits come, so hp still falling over the next second comes
        // from the bleed.
        bat.ai.aiControl = false;
        World.Run(0.5f);
        float hp = amy.info.hp;
        World.Run(1);
        Assert.True(amy.info.hp < hp);
    }

    [Fact]
    public void GolemAttacksInSuperArmourAndSendsStoneSpikes()
    {
        CharaCtl amy = World.StartBattle();
        CharaCtl golem = World.Spawn("Golem", 0.9f);
        World.Run(0.3f);
        // At 0.9 away the golem is already attacking after 0.3 s and holds SuperArmor while it
        // does.
        Assert.True(golem.CheckAniName("Atk"));
        Assert.Equal(CharaCtl.SpecialStatus.SuperArmor, golem.specialStatus);
        // Its AI is switched off so it returns to Idle without picking another action; the armour
        // must be gone once it gets there.
        golem.ai.aiControl = false;
        Assert.True(World.RunUntil(() => golem.CheckAniName("Idle"), 1));
        golem.ai.aiControl = true;
        Assert.Equal(CharaCtl.SpecialStatus.None, golem.specialStatus);
        Assert.True(amy.info.hp < amy.info.maxHp);

        // Moved to -3.5, which is 4.4 away, Amy must still be hurt within 3 s and Stone effects
        // must appear, so the golem reaches her from range.
        amy.transform.position = new Vector3(-3.5f, 0, 0);
        float hp = amy.info.hp;
        Assert.True(World.RunUntil(() => amy.info.hp < hp, 3));
        Assert.True(World.All<EffectCtl>("ParSys/Stone").Any());
    }

    [Fact]
    public void GolemsNearSwingReachesAsFarAsItIsChosen()
    {
        CharaCtl amy = World.StartBattle();
        // From x 3 the golem has to close in; the condition needs its Atk animation and Amy's Hit
        // animation on the same frame, within 12 s.
        CharaCtl golem = World.Spawn("Golem", 3);
        //攻击1在2.5以内选中，站定挥砍
        Assert.True(World.RunUntil(() => golem.CheckAniName("Atk") && amy.CheckAniName("Hit"), 12));
    }

    [Fact]
    public void GolemBlocksFrontalHitsTwiceThenItsGuardBreaks()
    {
        CharaCtl amy = World.StartBattle();
        CharaCtl golem = World.Spawn("Golem", -1.5f);
        World.Run(0.1f);
        // The golem is stopped and forced into Block with faceRate 1; the first two hits return
        // false, keep it in Block and cost no hp.
        golem.ai.aiControl = false;
        golem.faceRate = 1;
        golem.aniPlayer.Play("Block");
        var pars = new CharaCtl.AtkBoxEventParamsInfo();
        for (int i = 0; i < 2; i++)
        {
            Assert.False(ColliderCtl.Hit(amy, golem, pars, golem.transform.position));
            Assert.True(golem.CheckAniName("Block"));
        }
        Assert.Equal(golem.info.maxHp, golem.info.hp);
        // The third hit breaks the guard: it lands, costs hp and plays Hit, yet the golem keeps
        // SuperArmor and hitState stays false.
        Assert.True(ColliderCtl.Hit(amy, golem, pars, golem.transform.position));
        Assert.True(golem.info.hp < golem.info.maxHp);
        Assert.True(golem.CheckAniName("Hit"));
        Assert.Equal(CharaCtl.SpecialStatus.SuperArmor, golem.specialStatus);
        Assert.False(golem.hitState);
        // After 2 s the armour is gone and a fresh Block again stops a hit, so the guard is
        // restored.
        World.Run(2);
        Assert.Equal(CharaCtl.SpecialStatus.None, golem.specialStatus);
        golem.aniPlayer.Play("Block");
        Assert.False(ColliderCtl.Hit(amy, golem, pars, golem.transform.position));
    }

    [Fact]
    public void SkeletonArcherLobsArrowsThatHitOrEndOnTheGround()
    {
        CharaCtl amy = World.StartBattle();
        CharaCtl archer = World.Spawn("SkeletonArcher", 4);
        // An archer 4 away must hit within 3 s, for 5 scaled by the defence rate.
        Assert.True(World.RunUntil(() => amy.info.hp < amy.info.maxHp, 3));
        Assert.Equal(5 * (1 - amy.info.defRate), amy.info.maxHp - amy.info.hp, 3);

        // Once an arrow is in flight Amy is moved to z 3, off its line; every arrow must then
        // vanish within 1.5 s without costing hp and leave a SparkSmall effect.
        Assert.True(World.RunUntil(() => World.All<ArrowCtl>("Arrow").Any(), 3));
        amy.transform.position = new Vector3(0, 0, 3);
        float hp = amy.info.hp;
        Assert.True(World.RunUntil(() => !World.All<ArrowCtl>("Arrow").Any(), 1.5f));
        Assert.Equal(hp, amy.info.hp);
        Assert.True(World.All<EffectCtl>("ParSys/SparkSmall").Any());
    }

    [Fact]
    public void SkeletonWarriorJumpsAfterAnAirborneEnemy()
    {
        CharaCtl amy = World.StartBattle();
        World.Key(KeyCode.N);
        //1.8~2之间只有跳跃的条件成立（挥砍≤1.2，重斩≥2）
        CharaCtl warrior = World.Spawn("SkeletonWarrior", 1.9f);
        warrior.staticObj = true;
        var seen = new HashSet<string>();
        // Each frame the warrior's previous animation name is recorded until Amy is hurt; the
        // RunUntil result is not asserted, because the hp check below covers it, and both Jump and
        // JumpAtk must have been seen.
        World.RunUntil(() => { seen.Add(warrior.aniPlayer.preAniName); return amy.info.hp < amy.info.maxHp; }, 2);
        Assert.Contains("Jump", seen);
        Assert.Contains("JumpAtk", seen);
        Assert.Equal(5 * (1 - amy.info.defRate), amy.info.maxHp - amy.info.hp, 3);
    }

    [Fact]
    public void HitRuleKeepsTeamsFlyersAndInvincibleApartAndStunsByTheAttacker()
    {
        CharaCtl amy = World.StartBattle();
        // Slime and ally share team 2 and the bat stands on Amy's other side at -3; one step runs
        // before their AI is turned off.
        CharaCtl slime = World.Spawn("Slime", 3), ally = World.Spawn("Slime", 4), bat = World.Spawn("Bat", -3);
        World.Run(0.1f);
        foreach (CharaCtl c in new[] { slime, ally, bat })
        {
            c.ai.aiControl = false;
        }
        var pars = new CharaCtl.AtkBoxEventParamsInfo();
        Vector3 p = Vector3.zero;
        // Without flags, hits on a teammate or on the flying bat fail, and an invincible Amy takes
        // neither the hit nor any damage.
        Assert.False(ColliderCtl.Hit(slime, ally, pars, p));
        Assert.False(ColliderCtl.Hit(amy, bat, pars, p));
        amy.specialStatus = CharaCtl.SpecialStatus.Invincible;
        Assert.False(ColliderCtl.Hit(slime, amy, pars, p));
        Assert.Equal(amy.info.maxHp, amy.info.hp);
        amy.specialStatus = CharaCtl.SpecialStatus.None;
        // Setting canAtkTeammate and hitAir together lets both of the earlier failed hits land.
        pars.canAtkTeammate = pars.hitAir = true;
        Assert.True(ColliderCtl.Hit(slime, ally, pars, p));
        Assert.True(ColliderCtl.Hit(amy, bat, pars, p));

        // The slime's hit stun ends within 0.15 s, while the bat's, with ctlRate at 0.5, still
        // holds at 0.4 s and ends by 0.6 s, so the stun length depends on the attacker.
        Assert.True(ColliderCtl.Hit(slime, amy, pars, p));
        Assert.True(amy.hitState);
        World.Run(0.15f);
        Assert.False(amy.hitState);
        amy.info.ctlRate = 0.5f;
        ColliderCtl.Hit(bat, amy, pars, p);
        World.Run(0.4f);
        Assert.True(amy.hitState);
        World.Run(0.2f);
        Assert.False(amy.hitState);

        // A slime with 1 hp dies from one hit within one frame and pays Amy 1 gold.
        slime.info.hp = 1;
        ColliderCtl.Hit(amy, slime, pars, p);
        World.Run(World.frame);
        Assert.True(slime == null);
        Assert.Equal(1, amy.info.gold);
    }

    [Fact]
    public void ActionsAreChosenByTheirWeights()
    {
        CharaCtl amy = World.StartBattle();
        CharaCtl golem = World.Spawn("Golem", 2);
        golem.staticObj = true;
        // The seed makes the golem's random picks repeat from run to run.
        UnityEngine.Random.InitState(3);
        int atk = 0, atk2 = 0;
        while (atk + atk2 < 150)
        {
            World.Run(World.frame);
            // Each attack start is counted and cut off at once, with the default animation and
            // cleared armour, so the golem decides again and none of the 150 attacks reach Amy.
            if (golem.CheckAniName("Atk") || golem.CheckAniName("Atk2"))
            {
                if (golem.CheckAniName("Atk")) atk++; else atk2++;
                golem.aniPlayer.PlayDefault();
                golem.specialStatus = CharaCtl.SpecialStatus.None;
            }
        }
        //权重 5:2，先抽到的动作按其比例通过，约 3:1
        Assert.InRange((float)atk / atk2, 2f, 5f);
        // Amy's full hp shows that the cut-off attacks never landed.
        Assert.Equal(amy.info.maxHp, amy.info.hp);
    }

    [Fact]
    public void AiTargetsTheNearestAndTurnsOnItsAttacker()
    {
        CharaCtl amy = World.StartBattle();
        CharaCtl slime = World.Spawn("Slime", 3), mate = World.Spawn("Slime", 6), friend = World.Spawn("Slime", -4, 0, 1);
        World.Run(World.frame * 2);
        // After two frames the slime targets Amy and its recentTeammates holds the slime at 6,
        // while the team 1 slime at -4 pairs with Amy.
        Assert.Same(amy, slime.ai.enemy);
        Assert.Same(mate, slime.ai.recentTeammates);
        Assert.Same(amy, friend.ai.recentTeammates);
        // A hit from the team 1 slime makes it the slime's new enemy at once.
        ColliderCtl.Hit(friend, slime, new CharaCtl.AtkBoxEventParamsInfo(), slime.transform.position);
        Assert.Same(friend, slime.ai.enemy);
    }
}
