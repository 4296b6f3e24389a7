/*
 * Checks the boss fight, with spawning stopped and a boss placed at z 6. Shooting all three hands
 * makes the boss a target that burns down, aiming at it while it is untagged leaves the beam
 * silent, and hands left alone hurt the player before the boss leaves. HandsLeft reads the hand
 * count shown in the boss's TextMesh.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class BossTests : Play
{
    private readonly BossGhost boss;

    public BossTests()
    {
        Launch();
        StartGame();
        EnemySpawner.Instance.StopSpawn();
        boss = Spawn<BossGhost>(new Vector3(0, 1.5f, 6));
    }

    private string HandsLeft => boss.transform.Find("boss@idle/health_1/handsnum").GetComponent<TextMesh>().text;

    [Fact]
    public void ShootingEveryHandMakesTheBossATargetThatBurns()
    {
        Assert.Equal(3, Object.FindObjectsOfType<BossHand>().Length);
        Assert.Equal("3", HandsLeft);
        // Aims at an attacking hand that is not dying, or steps when there is none, until the
        // boss's tag becomes enemy; the cap of 3000 rounds turns a hang into a failure.
        for (int i = 0; boss.tag != "enemy"; i++)
        {
            Assert.True(i < 3000, "the hands never all came");
            var hand = Object.FindObjectsOfType<BossHand>().FirstOrDefault(h => h.AttackActive && h.CMonsterState != Monster.MonsterState.Die);
            if (hand != null)
                AimAt(hand);
            else
                Engine.Step();
        }
        Assert.All(boss.ListShooted, Assert.True);
        Assert.Equal("0", HandsLeft);
        Assert.Equal(100, Game.PlayerHealth);
        Burn(boss, () => boss.CMonsterState == Monster.MonsterState.Die);
        Assert.Equal(1, Game.SessionWitchKills);
        // 3200 is three hands at 200 plus the boss at 1000, times 2; two seconds later the boss
        // object must be gone and BossSpawned false.
        Assert.Equal((3 * 200 + 1000) * 2, Game.GameSessionScore);
        Engine.Run(2);
        Assert.True(boss == null);
        Assert.False(EnemySpawner.Instance.BossSpawned);
    }

    [Fact]
    public void TheBeamFallsSilentWhenTheGazeLeavesATargetForTheUntaggedBoss()
    {
        var ghost = Spawn<FastGhost>(new Vector3(-4, 1.5f, 6));
        var beam = WeaponController.Instance.GetComponent<AudioSource>();
        AimAt(ghost);
        Assert.True(beam.isPlaying);
        AimAt(boss);
        // Moving the gaze from a tagged ghost to the untagged boss must clear lastEnemy and stop
        // the beam's AudioSource.
        Assert.Null(WeaponController.Instance.lastEnemy);
        Assert.False(beam.isPlaying);
    }

    [Fact]
    public void HandsLeftAloneStrikeThePlayerAndTheBossLeaves()
    {
        Until(() => boss.Exit, 60);
        // Each of the three hands strikes once for 10, leaving 70; the run of TimeToExit plus 2.1
        // seconds must see the boss gone with no witch kill counted.
        Assert.Equal(100 - 3 * 10, Game.PlayerHealth);
        Assert.Equal(3, Count("Attack Hand Sound!"));
        Assert.Equal("Untagged", boss.tag);
        Engine.Run(boss.TimeToExit + 2.1f);
        Assert.True(boss == null);
        Assert.Equal(1, Count("[sound] BossDeath2"));
        Assert.Equal(0, Game.SessionWitchKills);
    }
}
