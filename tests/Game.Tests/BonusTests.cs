/*
 * Checks how bonus items act once a game has started with monster spawning stopped: a bonus held
 * in the beam flies in and counts, health heals up to a cap, the attack and score bonuses raise a
 * factor until they run out, and an explosion kills every monster. xUnit builds a new instance for
 * each test, so each test runs the constructor's setup again. Drop places the bonus prefab carried
 * by the fast ghost at a point and sets its type. Take hands such a bonus straight to
 * Game.ConsumeBonus and steps once so that its effects show.
 */
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class BonusTests : Play
{
    private BonusItem Drop(BonusItem.BonusType type, Vector3 at)
    {
        var prefab = EnemySpawner.Instance.FastGhostPrefab.GetComponent<FastGhost>().BonusPrefab;
        var bonus = Object.Instantiate(prefab, at, Quaternion.identity).GetComponent<BonusItem>();
        bonus.CBonusType = type;
        return bonus;
    }

    private void Take(BonusItem.BonusType type)
    {
        Game.ConsumeBonus(Drop(type, new Vector3(0, 1.5f, 5)));
        Engine.Step();
    }

    public BonusTests()
    {
        Launch();
        StartGame();
        EnemySpawner.Instance.StopSpawn();
    }

    [Fact]
    public void ABonusHeldInTheBeamFliesToThePlayerAndTakesEffect()
    {
        var bonus = Drop(BonusItem.BonusType.ScoreX2Bonus, new Vector3(0, 1.5f, 6));
        Burn(bonus, () => bonus.DistFactor >= 0.5f);
        // Dropped at z 6, the bonus should sit near z 3 once DistFactor reaches one half;
        // precision 0 rounds both values to whole units before they are compared.
        Assert.Equal(3, bonus.transform.position.z, 0);
        Burn(bonus, () => bonus == null);
        Assert.Equal(1, Game.SessionBonusesTotal);
        Assert.Equal(500 * 1 * 2, Game.GameSessionScore);
        Assert.Equal(2, Game.ScoreFactor);
        Assert.True(UI.BonusScore.activeSelf);
        Assert.Equal(1, Count("[sound] BonusScoreX2"));
    }

    [Fact]
    public void ABonusPulledInFrontOfAMonsterIsStillTaken()
    {
        var claw = Object.FindObjectOfType<Enemy>();
        claw.transform.position = new Vector3(0, 1.5f, 1.5f);
        var bonus = Drop(BonusItem.BonusType.HealthBonus, new Vector3(0, 1.5f, 1));
        Burn(bonus, () => bonus == null);
        Assert.Equal(1, Game.SessionBonusesTotal);
        // The bonus still counts although it is pulled past the monster placed at z 1.5, and that
        // monster is expected to keep Health 5.
        Assert.Equal(5, claw.Health);
    }

    [Fact]
    public void HealthHealsFifteenUpToTheMaximum()
    {
        Game.PlayerHealth = 50;
        Take(BonusItem.BonusType.HealthBonus);
        // 50 plus 15 gives 65, which the health text must show too; from 90 the sum of 105 is held
        // at 100.
        Assert.Equal(65, Game.PlayerHealth);
        Assert.Equal("65", UI.HealthText.text);
        Game.PlayerHealth = 90;
        Take(BonusItem.BonusType.HealthBonus);
        Assert.Equal(100, Game.PlayerHealth);
    }

    [Fact]
    public void AttackDoublesTheDamageUntilItExpires()
    {
        Take(BonusItem.BonusType.AttackBonus);
        Assert.Equal(4, Game.DamageFactor);
        Assert.True(UI.BonusDamage.activeSelf);
        Assert.Equal("AttackGlow2", WeaponController.Instance.AttackGlowMat.mainTexture.name);
        Engine.Run(5);
        // Five seconds in, the ring is expected about half full (compared to one decimal) and the
        // timer to read 4; the next 5.1 seconds pass the end of the bonus.
        Assert.Equal(0.5f, UI.BonusDamageCircleImage.fillAmount, 1);
        Assert.Equal("4", UI.BonusDamageTimerText.text);
        Engine.Run(5.1f);
        Assert.Equal(2, Game.DamageFactor);
        Assert.False(UI.BonusDamage.activeSelf);
        Assert.Equal("AttackGlow1", WeaponController.Instance.AttackGlowMat.mainTexture.name);
    }

    [Fact]
    public void ScoreX2DoublesTheScoreUntilItExpires()
    {
        Take(BonusItem.BonusType.ScoreX2Bonus);
        Game.AddScore(100);
        // 1400 is the 1000 scored by taking the bonus plus 400 from AddScore(100) while the bonus
        // is active; 10.1 seconds later ScoreFactor must be back to 1.
        Assert.Equal(1000 + 400, Game.GameSessionScore);
        Engine.Run(10.1f);
        Assert.Equal(1, Game.ScoreFactor);
        Assert.False(UI.BonusScore.activeSelf);
    }

    [Fact]
    public void ExplosionKnocksEveryMonsterBackToDeath()
    {
        var near = Spawn<FastGhost>(new Vector3(0, 1.3f, 5));
        var far = Spawn<FastGhost>(new Vector3(5, 1.3f, 0));
        Take(BonusItem.BonusType.Explosion);
        Assert.Equal(Monster.MonsterState.Die, near.CMonsterState);
        Assert.Equal(Monster.MonsterState.Die, far.CMonsterState);
        Assert.True(Game.BonusWaveParticle.isPlaying);
        Engine.Run(1.5f);
        // The near monster is expected at about z 10 after starting at z 5, with both kills
        // counted, and 1.3 seconds later it must still be there and still dying.
        Assert.Equal(10, near.transform.position.z, 0);
        Assert.Equal(2, Game.SessionCountessKills);
        Engine.Run(1.3f);
        Assert.Equal(10, near.transform.position.z, 0);
        Assert.Equal(Monster.MonsterState.Die, near.CMonsterState);
    }
}
