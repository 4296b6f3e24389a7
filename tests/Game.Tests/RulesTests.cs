/*
 * Covers edge cases of the rules: damage outside a running game or repeated after death, mapping
 * hit directions onto the four masks, a score equal to the highscore, the spawner's cap and boss
 * interval, the beam passing through colliders off the target layer, and a Countess's dodge and
 * recovery.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The rules under the jobs: damage, hit sides, records, spawning and dodging.
public class RulesTests : Play
{
    [Fact]
    public void DamageEndsOnlyARunningGameAndOnlyOnce()
    {
        Launch();
        // K in the menu sets health to 0 but leaves the state at MainMenu. During a game, a second
        // K after death logs "Player is dead!" only once.
        Key(KeyCode.K);
        Assert.Equal(0, Game.PlayerHealth);
        Assert.Equal(GameController.GameState.MainMenu, Game.CurrentGameState);
        StartGame();
        Key(KeyCode.K);
        Key(KeyCode.K);
        Assert.Equal(0, Game.PlayerHealth);
        Assert.Equal(1, Count("Player is dead!"));
    }

    [Fact]
    public void EachHitSideLightsItsOwnIndicatorRelativeToTheHead()
    {
        Launch();
        StartGame();
        Scene.Look(90, 0);
        Engine.Step();
        // With the head turned to yaw 90, each world direction has to light exactly one mask. The
        // 1.1 seconds after each case let that mask fade out before the next case.
        var cases = new[] { (new Vector3(-1, 0, 0), UI.BMaskTop), (new Vector3(1, 0, 0), UI.BMaskBottom), (new Vector3(0, 0, 1), UI.BmaskRight), (new Vector3(0, 0, -1), UI.BMaskLeft) };
        foreach (var (direction, mask) in cases)
        {
            Game.GetHitDirection(direction, UI.VRCam.GetChild(0));
            Engine.Step();
            Assert.Equal(mask, new[] { UI.BMaskLeft, UI.BmaskRight, UI.BMaskTop, UI.BMaskBottom }.Single(m => m.GetComponent<RawImage>().canvasAlpha > 0.5f));
            Engine.Run(1.1f);
        }
    }

    [Fact]
    public void AnEqualScoreIsNoNewRecord()
    {
        // The earlier record is 200 and the run also scores 200. The record stays unchanged, and
        // only Session=1 is added to the prefs file.
        File.WriteAllLines(PrefsFile, new[] { "highscore=200" });
        Launch();
        StartGame();
        BurnACountess();
        Key(KeyCode.K);
        Assert.Equal(200, Game.GameSessionScore);
        Assert.False(UI.NewRecordTag.activeSelf);
        Assert.Equal(new[] { "highscore=200", "Session=1" }, File.ReadAllLines(PrefsFile));
    }

    [Fact]
    public void TheSpawnerKeepsToTheMostAliveAndBringsOneBossEveryNthSpawn()
    {
        Launch();
        var spawner = EnemySpawner.Instance;
        // The cap is 2 on every difficulty and a boss comes every second spawn. Nothing kills the
        // monsters, so only two spawns happen in 1200 frames (40 s at 30 fps), and the second of
        // them is the one boss.
        spawner.MaxEnemiesAlive = new[] { 2, 2, 2 };
        spawner.BossEveryNthSpawn = 2;
        StartGame();
        int most = 0, bosses = 0;
        for (int frame = 0; frame < 30 * 40; frame++)
        {
            var before = spawner.Enemies.ToList();
            Engine.Step();
            foreach (var added in spawner.Enemies.Except(before))
            {
                // Every new monster has to appear within 90 degrees of +z, with a small tolerance.
                Assert.InRange(Vector3.Angle(Vector3.forward, added.transform.position - Scene.Head.transform.position), 0, 90.01f);
                bosses += added is BossGhost ? 1 : 0;
            }
            most = System.Math.Max(most, spawner.CurrentEnemyCount);
            Assert.True(Object.FindObjectsOfType<BossGhost>().Length <= 1);
        }
        Assert.Equal(2, most);
        Assert.Equal(1, bosses);
    }

    [Fact]
    public void TheBeamLooksThroughWhatIsNotOnTheTargetLayer()
    {
        Launch();
        StartGame();
        EnemySpawner.Instance.StopSpawn();
        var ghost = Spawn<FastGhost>(new Vector3(0, 1.5f, 8));
        // The wall sits on the default layer between the head and the ghost, yet the beam still
        // reaches the ghost behind it.
        var wall = new GameObject("Wall");
        wall.AddComponent<BoxCollider>().size = new Vector3(4, 4, 0.2f);
        wall.transform.position = new Vector3(0, 1.5f, 4);
        AimAt(ghost);
        Assert.Equal(ghost.gameObject, WeaponController.Instance.lastEnemy);
        Assert.Equal(Monster.MonsterState.Dodge, ghost.CMonsterState);
    }

    [Fact]
    public void AHitCountessDodgesAwayFromTheHitThenComesOnAgain()
    {
        Launch();
        StartGame();
        EnemySpawner.Instance.StopSpawn();
        // The head faces away from the ghost, so the beam cannot hit it while it recovers.
        Scene.Look(180, 0);
        var ghost = Spawn<FastGhost>(new Vector3(0, 1.3f, 8));
        // The hit lands 0.3 units left of the ghost's centre in its own space. Afterwards it has
        // to stand between x = -3.2 and -1.5, and its health has to read 3 less two frames of
        // damage.
        ghost.TakeDamage(ghost.transform.TransformPoint(new Vector3(-0.3f, 0, 0)));
        Assert.Equal(Monster.MonsterState.Dodge, ghost.CMonsterState);
        Engine.Run(1.1f);
        Assert.Equal(Monster.MonsterState.Move, ghost.CMonsterState);
        Assert.InRange(ghost.transform.position.x, -3.2f, -1.5f);
        Assert.Equal(3 - Engine.FrameTime * 2, ghost.Health, 3);
    }
}
