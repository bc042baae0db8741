/*
 * Runs traps, summoners and casters against Amy and checks what they do over simulated time:
 * damage, buffs, animation state, spawned effects and summoned units, with a buff test and a team
 * test at the end. Tests that involve random choices seed UnityEngine.Random first so the run
 * repeats. Where several events happen on different frames, the RunUntil condition keeps flags or
 * sums across calls and returns true only once all have been seen.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Traps, summoners and casters in a battle beside Amy (x 0), and the buff, trigger and gone rules under them.
/// </summary>
public class TrapTests
{
    [Fact]
    public void SpikeTrapStrikesWhoeverComesNearAlliesTooAndTheyBleed()
    {
        CharaCtl amy = World.StartBattle();
        // One trap stands by Amy and one alone at 6; a tagged one stands at -6 next to a team 2
        // DoorSpike, on the same team as the traps.
        World.Spawn("SpikeTrap", 0.6f);
        CharaCtl alone = World.Spawn("SpikeTrap", 6f);
        World.Spawn("SpikeTrap", -6f, tags: "AutoAtk_0.2");
        CharaCtl ally = World.Spawn("DoorSpike", -6f);
        int playId = alone.aniPlayer.playId;
        World.Run(1.5f);
        // After 1.5 s Amy has lost more than 5 hp and bleeds, the door spike has lost at least 20,
        // and the lone trap's playId is unchanged, so it started no animation with nobody near.
        Assert.True(amy.info.hp < amy.info.maxHp - 5);
        Assert.True(World.HasBuff(amy, "Bleedy"));
        Assert.True(ally.info.hp <= ally.info.maxHp - 20);
        Assert.Equal(playId, alone.aniPlayer.playId);
    }

    [Fact]
    public void DoorSpikeHoldsAtSleepUntilStateOneOpensItAndItIsRemoved()
    {
        World.StartBattle();
        CharaCtl door = World.Spawn("DoorSpike", 3f);
        // State 2 keeps the door on its Door animation, parked on the frame of the sleep tag.
        door.aiParamDic["state"] = 2;
        World.Run(1.5f);
        Assert.Equal("Door", door.aniPlayer.preAniName);
        Assert.Equal(door.aniPlayer.GetTagTime("sleep"), door.aniPlayer.playFrame);
        // State 1 releases it, and within 1.5 s it is destroyed and out of charaList.
        door.aiParamDic["state"] = 1;
        World.Run(1.5f);
        Assert.True(door == null);
        Assert.DoesNotContain(door, CharaCtl.charaList);
    }

    [Fact]
    public void VineBindsWhoTouchesItHoldsThreeSecondsLetsGoAndFreesThemAtItsDeath()
    {
        CharaCtl amy = World.StartBattle();
        CharaCtl vine = World.Spawn("Vine", 0.5f);
        World.Run(0.5f);
        // Half a second after spawning at 0.5 the vine is in Bound, and Amy has the Bound buff and
        // is in control state.
        Assert.Equal("Bound", vine.aniPlayer.preAniName);
        Assert.True(World.HasBuff(amy, "Bound") && amy.inControlState);
        // Holding D for half a second must leave her exactly at x 0.
        World.Key(KeyCode.D, 0.5f);
        Assert.Equal(0f, amy.transform.position.x);
        // After 2.2 s more the buff is gone and the vine's animation is paused at speed 0; it then
        // runs backward within 0.3 s and binds again within a second.
        World.Run(2.2f);
        Assert.False(World.HasBuff(amy, "Bound"));
        Assert.Equal(0f, vine.aniPlayer.speed);
        Assert.True(World.RunUntil(() => vine.aniPlayer.speed < 0, 0.3f));
        Assert.True(World.RunUntil(() => World.HasBuff(amy, "Bound"), 1f));
        // Zero hp removes the vine within two frames and frees Amy from the buff and the control
        // state.
        vine.info.hp = 0;
        World.Run(2 * World.frame);
        Assert.True(vine == null);
        Assert.False(World.HasBuff(amy, "Bound") || amy.inControlState);
    }

    [Fact]
    public void ChomperSeedHurtsAndSparksAndItsGasSeedPoisonsTheEnemy()
    {
        UnityEngine.Random.InitState(4);
        CharaCtl amy = World.StartBattle();
        // Amy gets 1000 hp so she lasts through the 20 s wait.
        amy.info.hp = amy.info.maxHp = 1000;
        World.Spawn("Chomper", 3f);
        bool sparkOnAmy = false;
        Assert.True(World.RunUntil(() =>
        {
            // A SeedSpark within 0.6 of Amy's x on any frame counts, and the Poisoning buff must
            // be present on the frame the condition returns true.
            sparkOnAmy |= World.All<EffectCtl>("ParSys/SeedSpark").Any(e => Mathf.Abs(e.transform.position.x - amy.transform.position.x) < 0.6f);
            return sparkOnAmy && World.HasBuff(amy, "Poisoning");
        }, 20f));
        Assert.True(amy.info.hp < amy.info.maxHp);
    }

    [Fact]
    public void ChomperBurrowsInvincibleAndFastThenBurstsOut()
    {
        UnityEngine.Random.InitState(4);
        CharaCtl amy = World.StartBattle();
        amy.info.hp = amy.info.maxHp = 1000;
        CharaCtl chomper = World.Spawn("Chomper", 1.5f);
        bool wasUnder = false;
        float travel = 0;
        Vector3 last = chomper.transform.position;
        Assert.True(World.RunUntil(() =>
        {
            // Underground means the Ground animation together with Invincible; distance is summed
            // only over such frames.
            bool under = chomper.CheckAniName("Ground") && chomper.specialStatus == CharaCtl.SpecialStatus.Invincible;
            travel += under ? Vector3.Distance(last, chomper.transform.position) : 0;
            last = chomper.transform.position;
            // Whenever the chomper is in its base state, Amy is placed 1.5 to its left.
            if (chomper.inBaseState)
            {
                amy.transform.position = last + Vector3.left * 1.5f;
            }
            // Success is the frame it leaves the underground state, back to Normal, after
            // travelling more than 2 units below.
            bool burst = wasUnder && !under;
            wasUnder = under;
            return burst && chomper.specialStatus == CharaCtl.SpecialStatus.Normal && travel > 2f;
        }, 20f));
    }

    [Fact]
    public void GhostWildfireHomesAndBreaksOnTheEnemyAndLightningStrikesAfterAWarning()
    {
        UnityEngine.Random.InitState(2);
        CharaCtl amy = World.StartBattle();
        World.Spawn("Ghost", 2.5f, 1.2f);
        Vector3 warning = Vector3.zero;
        float warned = 0, struck = 0, time = 0;
        bool broke = false;
        Assert.True(World.RunUntil(() =>
        {
            // time adds one frame per call, matching the frames RunUntil has run.
            time += World.frame;
            // broke records a WildfireBreak effect within 0.8 of the centre of Amy's shape bounds.
            broke |= World.All<EffectCtl>("ParSys/WildfireBreak").Any(e => Vector3.Distance(e.transform.position, amy.GetShapeBounds().center) < 0.8f);
            EffectCtl mark = World.All<EffectCtl>("EarlyWarning").FirstOrDefault();
            // The first EarlyWarning fixes when and where the warning came; struck is the first
            // frame on which a collider of height 100 sits exactly at that spot.
            if (warned == 0 && mark != null)
            {
                warned = time;
                warning = mark.transform.position;
            }
            if (warned > 0 && struck == 0 && UnityEngine.Object.FindObjectsOfType<ColliderCtl>().Any(c => c.size.y == 100 && c.transform.position == warning))
            {
                struck = time;
            }
            return broke && struck > 0;
        }, 12f));
        // The strike must follow the warning by 0.95 to 1.1 s.
        Assert.InRange(struck - warned, 0.95f, 1.1f);
    }

    [Fact]
    public void GhostVanishesOnItsTimerAndIsNeitherSeenNorHitWhileGone()
    {
        CharaCtl amy = World.StartBattle();
        // The ghost is on Amy's team; it must become gone between 4.8 and 5.2 s and be fully
        // transparent 2 s later.
        CharaCtl ghost = World.Spawn("Ghost", 2f, team: 1);
        World.Run(4.8f);
        Assert.False(ghost.goneState);
        World.Run(0.4f);
        Assert.True(ghost.goneState);
        World.Run(2f);
        Assert.Equal(0f, ghost.partsList[0].render.color.a);
        CharaCtl trap = World.Spawn("SpikeTrap", 8f);
        World.Run(World.frame);
        // A trap at 8 targets Amy even though the gone ghost at 2 is nearer, and its hit on the
        // ghost fails until Show(0) brings the ghost back.
        Assert.Same(amy, trap.ai.enemy);
        CharaCtl.AtkBoxEventParamsInfo pars = new CharaCtl.AtkBoxEventParamsInfo();
        Assert.False(ColliderCtl.Hit(trap, ghost, pars, ghost.transform.position));
        ghost.Show(0);
        Assert.True(ColliderCtl.Hit(trap, ghost, pars, ghost.transform.position));
        Assert.True(ghost.info.hp < ghost.info.maxHp);
    }

    [Fact]
    public void ConjureCrystalKeepsCountSummonsAliveOnItsTeamWithItsLevel()
    {
        World.StartBattle();
        CharaCtl crystal = World.Spawn("ConjureCrystal", 6f, tags: "Chara_Slime Count_2 Once_1 Time_0.5 MaxHp_50");
        // The team 2 crystal is set to AI level 2; the team 1 crystal, with other tags, adds no
        // summoned unit, since every summoned unit must be on team 2.
        crystal.ai.aiLevel = 2;
        World.Spawn("ConjureCrystal", -6f, team: 1, tags: "Chara_Slime Count_x Once_2 Time_0.5");
        World.Run(4f);
        CharaCtl[] summoned = CharaCtl.charaList.Where(c => c.isSummonedUnit).ToArray();
        // After 4 s exactly two slimes are alive, each on team 2 with level 2; the crystal holds
        // SuperArmor and its hp sits near 48.
        Assert.Equal(2, summoned.Length);
        Assert.All(summoned, s => Assert.True(s.info.name == "Slime" && s.info.team == 2 && s.ai.aiLevel == 2));
        Assert.Equal(CharaCtl.SpecialStatus.SuperArmor, crystal.specialStatus);
        Assert.InRange(crystal.info.hp, 47.9f, 48.1f);
        // Killing one summon is followed within 2.5 s by a replacement, bringing the count back to
        // two.
        summoned[0].info.hp = 0;
        World.Run(2.5f);
        Assert.Equal(2, CharaCtl.charaList.Count(c => c.isSummonedUnit));
    }

    [Fact]
    public void CrossbowPlatformShootsStraightArrowsWhileItsLifeBarRunsDown()
    {
        CharaCtl amy = World.StartBattle();
        CharaCtl bow = World.Spawn("CrossbowPlatform", 3f);
        World.Run(1f);
        // The value bar is the one bound to the platform's shapeCollider; after 1 s the platform's
        // hp is about 15 and the bar shows its hpRate.
        ValueBarCtl bar = UnityEngine.Object.FindObjectsOfType<ValueBarCtl>().Single(b => b.bindCtl != null && b.bindCtl.bind == bow.shapeCollider);
        Assert.InRange(bow.info.hp, 14.8f, 15.2f);
        Assert.Equal(bow.info.hpRate, bar.rate, 3);
        float rate = bar.rate;
        // Within 2 s an arrow hits Amy with a spark while the bar keeps falling; 3 s later the
        // platform and its bar are both destroyed.
        Assert.True(World.RunUntil(() => amy.info.hp < amy.info.maxHp && World.All<EffectCtl>("ParSys/SparkSmall").Length > 0, 2f));
        Assert.True(bar.rate < rate);
        World.Run(3f);
        Assert.True(bow == null && bar == null);
    }

    [Fact]
    public void IceSlimeHitFreezesAndItLeavesFreezingPuddlesAsItMovesAndAtDeath()
    {
        CharaCtl amy = World.StartBattle();
        CharaCtl slime = World.Spawn("IceSlime", 3f);
        // A hit from the ice slime brings Frozen within 4 s, holding Amy in control state with
        // animation speedRate 0.
        Assert.True(World.RunUntil(() => World.HasBuff(amy, "Frozen"), 4f));
        Assert.True(amy.inControlState);
        Assert.Equal(0f, amy.aniPlayer.speedRate);
        // Puddles already lie where the slime moved; its death adds exactly one more within two
        // frames.
        int puddles = World.All<FluidTriggerCtl>("IceSlimeLiquid").Length;
        Assert.True(puddles > 0);
        slime.info.hp = 0;
        World.Run(2 * World.frame);
        Assert.Equal(puddles + 1, World.All<FluidTriggerCtl>("IceSlimeLiquid").Length);
    }

    [Fact]
    public void IceGolemSlamsRingsOfStoneSpikesInvincibleAndFreezesWithAFollowingLaser()
    {
        UnityEngine.Random.InitState(1);
        CharaCtl amy = World.StartBattle();
        CharaCtl golem = World.Spawn("IceGolem", 3f);
        bool slam = false, moved = false, followed = false;
        Assert.True(World.RunUntil(() =>
        {
            // slam is true only if, on a frame in Atk2 with exactly eight Stone2 effects, the
            // golem is Invincible.
            if (golem.CheckAniName("Atk2") && World.All<EffectCtl>("ParSys/Stone2").Length == 8)
            {
                slam = golem.specialStatus == CharaCtl.SpecialStatus.Invincible;
            }
            LaserCtl laser = UnityEngine.Object.FindObjectOfType<LaserCtl>();
            // When a laser is out and Amy is frozen, she is moved 1.5 along z once; followed needs
            // the laser's aim to pass z 0.7 with ice puddles on the ground.
            if (laser != null && World.HasBuff(amy, "Frozen") && !moved)
            {
                amy.transform.position += Vector3.forward * 1.5f;
                moved = true;
            }
            followed |= laser != null && moved && laser.aimPosition.z > 0.7f && World.All<FluidTriggerCtl>("IceSlimeLiquid").Length > 0;
            return slam && followed;
        }, 25f));
    }

    [Fact]
    public void IceGolemCountersAHitByGrabbingAndThrowingTheAttacker()
    {
        UnityEngine.Random.InitState(3);
        CharaCtl amy = World.StartBattle();
        CharaCtl golem = World.Spawn("IceGolem", 1f);
        World.Run(World.frame);
        Assert.True(World.RunUntil(() =>
        {
            // Each check hits the golem and then runs 0.3 s more, so more time passes than the 10
            // s budget, which counts only RunUntil's own frames, until the golem plays Catch.
            ColliderCtl.Hit(amy, golem, new CharaCtl.AtkBoxEventParamsInfo(), golem.transform.position);
            World.Run(0.3f);
            return golem.CheckAniName("Catch");
        }, 10f));
        // Amy is then parented to the Catch part within 3 s, and must end up back under objRoot
        // having lost more than 15 hp.
        Assert.True(World.RunUntil(() => amy.transform.parent == golem.GetPart("Catch").transform, 3f));
        float hp = amy.info.hp;
        Assert.True(World.RunUntil(() => amy.transform.parent == GameManager.objRoot && amy.info.hp < hp - 15, 8f));
    }

    [Fact]
    public void BuffsLastTheirTimeRefreshAndEndEarlyWhenDestroyed()
    {
        CharaCtl amy = World.StartBattle();
        float speed = amy.info.movSpeed;
        // A level 1 Slow lasting 1 s halves movement speed.
        BuffCtl slow = BuffCtl.Create(amy, "Slow", 1, 1f);
        Assert.Equal(speed * 0.5f, amy.info.movSpeed, 3);
        World.Run(0.6f);
        // Creating it again at 0.6 s returns the same buff and restarts its time, so it ends at
        // 1.6 s: it remains at 1.2 s, is gone at 1.7 s, and speed is restored.
        Assert.Same(slow, BuffCtl.Create(amy, "Slow", 1, 1f));
        World.Run(0.6f);
        Assert.True(World.HasBuff(amy, "Slow"));
        World.Run(0.5f);
        Assert.False(World.HasBuff(amy, "Slow"));
        Assert.Equal(speed, amy.info.movSpeed, 3);

        // Destroying the Frozen buff early ends the control state within a frame, resets speedRate
        // to 1 and removes the child named Frozen.
        BuffCtl frozen = BuffCtl.Create(amy, "Frozen", 1, 5f);
        Assert.True(amy.inControlState && amy.aniPlayer.speedRate == 0);
        UnityEngine.Object.Destroy(frozen);
        World.Run(World.frame);
        Assert.False(amy.inControlState || World.HasBuff(amy, "Frozen"));
        Assert.Equal(1f, amy.aniPlayer.speedRate);
        Assert.True(frozen == null && amy.transform.Find("Frozen") == null);

        float hp = amy.info.hp;
        // A level 1 Poisoning lasting 1 s costs 2% of maxHp over 2 s, checked to one decimal; with
        // 100 maxHp that is 2 hp.
        BuffCtl.Create(amy, "Poisoning", 1, 1f);
        World.Run(2f);
        Assert.Equal(hp - amy.info.maxHp * 0.02f, amy.info.hp, 1);
    }

    [Fact]
    public void IceSlimePuddleFreezesOnlyTheOtherTeam()
    {
        CharaCtl amy = World.StartBattle();
        // Amy and the team 2 slime both stand close to the ice slime at 0.2 when it dies, and only
        // Amy, on the other team, freezes.
        CharaCtl ally = World.Spawn("Slime", 0.5f);
        CharaCtl slime = World.Spawn("IceSlime", 0.2f);
        World.Run(World.frame);
        slime.info.hp = 0;
        World.Run(0.1f);
        Assert.True(World.HasBuff(amy, "Frozen"));
        Assert.False(World.HasBuff(ally, "Frozen"));
    }
}
