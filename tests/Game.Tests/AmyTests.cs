/*
 * Drives Amy's battle rules through the game's own input and frame loop: weapon-key combos and
 * their SP costs, holding a key to charge, swapping weapons, the air plunge, shielding, and two
 * enemy behaviours. Each test begins with World.StartBattle, presses keys with World.Key, lets
 * time pass with World.Run, and waits on conditions with World.RunUntil, which takes a time limit.
 * The CharaCtl it returns is then read for animation names, stats and position.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class AmyTests
{
    [Theory]
    [InlineData(KeyCode.J, "Atk3 Atk Atk5", "5 10 10")]
    [InlineData(KeyCode.K, "Atk5 Atk2 Backwards ShieldBreak", "0 0 5 20")]
    [InlineData(KeyCode.L, "Atk Atk2 Atk3 Atk5", "5 5 10 10")]
    public void WeaponKeyGoesOnWithItsCombo(KeyCode key, string clips, string costs)
    {
        CharaCtl amy = World.StartBattle();
        float sp = amy.info.sp;
        // The costs string gives the SP spent by each press, matched to the clips by position.
        int[] cost = costs.Split(' ').Select(int.Parse).ToArray();
        string[] clip = clips.Split(' ');
        for (int i = 0; i < clip.Length; i++)
        {
            World.Key(key);
            Assert.Equal(clip[i], amy.aniPlayer.preAniName);
            // The expected SP is lowered inside the assertion, so the totals add up: with J, the
            // presses take away 5, 10 and 10, which is 25 in all.
            Assert.Equal(sp -= cost[i], amy.info.sp);
            // Each next press comes 0.3 seconds after the previous one, and it must continue the
            // combo instead of starting it over.
            World.Run(0.3f);
        }
    }

    [Fact]
    public void HeldSwordKeyChargesAndSpendsSp()
    {
        CharaCtl amy = World.StartBattle();
        CharaCtl slime = World.Spawn("Slime", 1.2f);
        slime.ai.aiControl = false;
        // The hp is set only after this frame, so the damage checked below is measured from 1000.
        World.Run(World.frame);
        slime.info.hp = slime.info.maxHp = 1000;
        World.Key(KeyCode.J, 1f);
        // The one-second hold is expected to cost 5, then three more steps of 5, leaving 80 of
        // 100.
        Assert.Equal(100 - 5 - 3 * 5, amy.info.sp);
        Assert.True(World.RunUntil(() => slime.info.hp < 1000, 0.5f));
        // The charged hit is Amy's 8 atk times 1.45, reduced by the slime's defRate. With a
        // defRate of 0.2, for example, the hp would be 1000 - 9.28 = 990.72, compared to 3
        // decimals.
        Assert.Equal(1000 - 8 * 1.45f * (1 - slime.info.defRate), slime.info.hp, 3);
    }

    [Fact]
    public void WeaponKeysSwapTheWornWeapon()
    {
        CharaCtl amy = World.StartBattle();
        Assert.Equal(8, amy.info.atk);
        World.Key(KeyCode.K);
        // Pressing K while the sword is worn switches to the second weapon. The atk, attack speed,
        // idle clip and UI selection must all follow it.
        Assert.Same(amy.weponList[1], amy.lastWepon);
        Assert.Equal(6, amy.info.atk);
        Assert.Equal(1.1f, amy.info.atkSpeed, 4);
        Assert.Equal("KnifeIdle", amy.aniPlayer.defaultName);
        Assert.Equal(1, amy.uiBindCtl.weponGroup.index);
        World.Run(2);
        World.Key(KeyCode.L);
        // The L weapon is checked on atk, move speed and model prefix. Going back with J must
        // restore the sword's 8, 1 and 4.
        Assert.Equal(5, amy.info.atk);
        Assert.Equal(4.5f, amy.info.movSpeed, 4);
        Assert.Equal("Dagger", amy.modelPrefix);
        World.Run(2);
        World.Key(KeyCode.J);
        Assert.Equal(8, amy.info.atk);
        Assert.Equal(1, amy.info.atkSpeed, 4);
        Assert.Equal(4, amy.info.movSpeed, 4);
        Assert.Equal(0, amy.uiBindCtl.weponGroup.index);
    }

    [Fact]
    public void AirPlungeDropsAtOnceFromTheRisingJump()
    {
        CharaCtl amy = World.StartBattle();
        World.Key(KeyCode.N);
        World.Run(0.2f);
        // The test confirms that Amy is rising before the attack key is pressed in the air.
        Assert.True(amy.transform.position.y > 0.5f);
        World.Key(KeyCode.J);
        Assert.Equal("JumpAtk2", amy.aniPlayer.preAniName);
        //grd（0.15秒）起以50的速度下落，起跳的力不再托住
        Assert.True(World.RunUntil(() => amy.transform.position.y == 0, 0.2f));
    }

    [Fact]
    public void TooLittleSpShakesAndDoesNothing()
    {
        CharaCtl amy = World.StartBattle();
        amy.info.sp = 4;
        World.Key(KeyCode.J);
        Assert.Equal("SwordIdle", amy.aniPlayer.preAniName);
        Assert.Equal(4, amy.info.sp);
        Assert.Equal(0, amy.actionIndex);
        // With too little SP, the only visible effect is a sideways offset on the "Parts" child.
        // No clip is played, no SP is spent and the combo index is unchanged.
        Assert.NotEqual(0, amy.transform.Find("Parts").localPosition.x);
    }

    [Fact]
    public void ShieldTakesFrontalHitsGivesSpAndBreaks()
    {
        CharaCtl amy = World.StartBattle();
        CharaCtl slime = World.Spawn("Slime", 1.2f);
        // Single fails unless exactly one value bar is bound to Amy's shape collider.
        ValueBarCtl bar = Object.FindObjectsOfType<ValueBarCtl>().Single(b => b.bindCtl.bind == amy.shapeCollider);
        Input.SetKey(KeyCode.S, true);
        World.Run(1.5f);
        Assert.Equal("Shield", amy.aniPlayer.preAniName);
        Assert.Equal(Vector3.zero, amy.transform.position);
        Assert.Equal(amy.info.maxHp, amy.info.hp);
        Assert.True(amy.info.shield < amy.info.maxShield);
        // Every point of shield lost is expected to come back as SP. If, say, maxShield were 50
        // and 30 were left, sp would read 120.
        Assert.Equal(100 + amy.info.maxShield - amy.info.shield, amy.info.sp, 3);
        Assert.Equal(1, bar.alpha);

        // A shield of 1 lets the next slime hit break it.
        amy.info.shield = 1;
        Assert.True(World.RunUntil(() => amy.aniPlayer.preAniName == "ShieldBroken", 2));
        Assert.Equal(0, amy.info.shield);
        Input.SetKey(KeyCode.S, false);
        Object.Destroy(slime.gameObject);
        // Together with the next check, this places the shield's return after 5.5 seconds but
        // within 6.5 seconds of the break, with nothing hitting her.
        World.Run(5.5f);
        Assert.Equal(0, amy.info.shield);
        World.Run(1);
        Assert.True(amy.info.shield > 0);
        Assert.Equal("SwordIdle", amy.aniPlayer.preAniName);
    }

    [Fact]
    public void AssassinKillsAmyAndGuardsWithItsOwnShield()
    {
        // The fixed seed keeps the enemy's random choices the same on every run.
        Random.InitState(1);
        CharaCtl amy = World.StartBattle();
        amy.info.hp = 20;
        CharaCtl assassin = World.Spawn("Assassin", 1.5f);
        Assert.True(World.RunUntil(() => amy == null, 5));
        // After Amy's death, no value bar may be left pointing at a destroyed target.
        Assert.DoesNotContain(Object.FindObjectsOfType<ValueBarCtl>(), b => b.bindCtl.bind == null);

        amy = World.StartBattle();
        assassin = World.Spawn("Assassin", 1f);
        assassin.ai.aiControl = false;
        World.Run(World.frame);
        // The assassin is made to face -1 while playing Shield. Amy's K hit must then lower only
        // its shield, leaving the hp full.
        assassin.faceRate = -1;
        assassin.aniPlayer.Play("Shield");
        World.Key(KeyCode.K);
        Assert.True(World.RunUntil(() => assassin.info.shield < assassin.info.maxShield, 0.3f));
        Assert.Equal(assassin.info.maxHp, assassin.info.hp);
        float shield = assassin.info.shield;
        // The damaged shield stays unchanged for 2.5 seconds and is full again 1.5 seconds later.
        World.Run(2.5f);
        Assert.Equal(shield, assassin.info.shield);
        World.Run(1.5f);
        Assert.Equal(assassin.info.maxShield, assassin.info.shield);
    }

    [Fact]
    public void SkeletonGeneralBurstsSummonsAndGuards()
    {
        Random.InitState(1);
        CharaCtl amy = World.StartBattle();
        amy.info.hp = amy.info.maxHp = 10000;
        CharaCtl general = World.Spawn("SkeletonGeneral", 2.5f);
        World.Run(World.frame);
        // Emptying the shield is expected to trigger, within 0.3 seconds, Atk6 with super armor, a
        // full shield and three summoned archers.
        general.info.shield = 0;
        World.Run(0.3f);
        Assert.Equal("Atk6", general.aniPlayer.preAniName);
        Assert.Equal(CharaCtl.SpecialStatus.SuperArmor, general.specialStatus);
        Assert.Equal(general.info.maxShield, general.info.shield);
        Assert.Equal(3, general.summonlist.Count(c => c.name == "SkeletonArcher"));

        //Amy rushes in: it raises its guard, and drops it when she turns away
        int i = 0;
        Assert.True(World.RunUntil(() =>
        {
            // Amy's x alternates every frame: i = 0 gives 0, i = 1 gives 0.2, and i = 2 gives 0
            // again. This keeps her moving close to the general.
            amy.transform.position = new Vector3(i++ % 2 * 0.2f, 0, 0);
            return general.aniPlayer.preAniName == "Shield";
        }, 3));
        amy.faceRate = general.faceRate;
        Assert.True(World.RunUntil(() => general.aniPlayer.preAniName != "Shield", 0.1f));
    }
}
