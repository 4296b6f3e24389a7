/*
 * Tests the main play loop: leaving the menu, Countess (FastGhost) spawning, scoring by burning,
 * the compass, death with its results and record, and the directional hit indicator. Each test
 * reads the controller singletons, the UI objects and the captured console lines after frames have
 * been advanced. The score checks trace the formula of bonus times kills times difficulty factor.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class GameTests : Play
{
    [Fact]
    public void StartSwitchesToTheGameAfterTheShutterAndSpawnsCountesses()
    {
        Launch();
        // The click logs LevelStarted at once, but the state stays MainMenu until one second
        // later, when it becomes Game.
        Click("OnStartButtonClick");
        Assert.Equal(GameController.GameState.MainMenu, Game.CurrentGameState);
        Assert.Equal(1, Count("[event] LevelStarted Difficulty Normal"));
        Engine.Run(1);
        Assert.Equal(GameController.GameState.Game, Game.CurrentGameState);
        Assert.True(UI.PlayerCanvas.activeSelf);
        Assert.False(UI.MainMenuBasePanel.activeSelf);
        // The first Countess has to appear within 4.1 seconds of game time.
        Until(() => Object.FindObjectOfType<FastGhost>() != null, 4.1f);
        var ghost = Object.FindObjectOfType<FastGhost>();
        Assert.Equal(new Monster[] { ghost }, EnemySpawner.Instance.Enemies);
        Assert.Equal(1, EnemySpawner.Instance.CurrentEnemyCount);
        // The distance is compared to one decimal place, so the spawn has to sit about 10 units
        // from the head.
        Assert.Equal(10, Vector3.Distance(ghost.transform.position, Scene.Head.transform.position), 1);
    }

    [Fact]
    public void BurningACountessScoresHerBonusTimesTheLevelAndCountsTheKill()
    {
        Launch();
        // One right click moves the difficulty from Normal (index 1) to Hard (index 2). Hard gives
        // a factor of 3, so 100 bonus × 1 kill × 3 = 300, while the default Normal gives 200 in
        // the death test.
        StartGame("OnDifficultyMoveRightClick");
        var ghost = BurnACountess();
        // Spawning is stopped so that the enemy count can fall to 0 once the burned ghost is
        // removed.
        EnemySpawner.Instance.StopSpawn();
        Assert.Equal(100 * 1 * 3, Game.GameSessionScore);
        Assert.Equal("300", UI.ScoreText.text);
        Assert.Equal(1, Game.SessionCountessKills);
        Engine.Run(3);
        // Unity's overloaded == is true for a destroyed object, whereas Assert.Null would still
        // see a live reference.
        Assert.True(ghost == null);
        Assert.Equal(0, EnemySpawner.Instance.CurrentEnemyCount);
    }

    [Fact]
    public void TheCompassPointsAtTheNearestLivingMonster()
    {
        Launch();
        StartGame();
        // The head looks along +z, the ghost at x=6 is nearer than the one at x=-8, and the arrow
        // reads 270 for the right side and 90 for the left.
        Scene.Look(0, 0);
        var right = Spawn<FastGhost>(new Vector3(6, 1.5f, 0));
        Spawn<FastGhost>(new Vector3(-8, 1.5f, 0));
        CompassController.Instance.UpdateCompassTargets();
        Engine.Step();
        Assert.Equal(270, CompassController.Instance.Arrow.localEulerAngles.z, 0);
        // A dead monster no longer counts as a target even while it is still in the scene, so the
        // arrow swings to the remaining ghost.
        right.ChangeState(Monster.MonsterState.Die);
        Engine.Step();
        Assert.Equal(90, CompassController.Instance.Arrow.localEulerAngles.z, 0);
    }

    [Fact]
    public void DyingEndsTheGameWithTheResultsAndKeepsTheNewRecord()
    {
        Launch();
        StartGame();
        BurnACountess();
        Key(KeyCode.K);
        Assert.Equal(GameController.GameState.GameEnd, Game.CurrentGameState);
        Assert.True(UI.PanelGameEnd.activeSelf);
        Assert.False(UI.Weapon.activeSelf);
        Assert.Equal("200", UI.GameSessionScoreText.text);
        Assert.Equal("1\n0\n0\n1\n0\n0", UI.EndResultsText.text);
        Assert.True(UI.NewRecordTag.activeSelf);
        // The previous highscore was 0, so 200 is a new record and is written to the prefs file.
        Assert.Contains("highscore=200", File.ReadAllLines(PrefsFile));
        Assert.Equal(1, Count("[sound] PlayerDeath1"));
        // The popup event carries the score and the time elapsed since the session started.
        Assert.Equal(1, Count("[event] PopupOpened Scores Score&Time 200 " + (Time.time - UI.GameSessionStartTime)));
        Engine.Run(10);
        // Ten seconds after death, any ghost still present has to be in the Die state.
        Assert.Null(Object.FindObjectsOfType<FastGhost>().FirstOrDefault(g => g.CMonsterState != Monster.MonsterState.Die));
    }

    [Fact]
    public void ACountessReachingThePlayerHitsFromHerSide()
    {
        Launch();
        StartGame();
        EnemySpawner.Instance.StopSpawn();
        // The ghost at x=-4 reaches the player from the left. One hit takes 10 health, giving a
        // fill of 0.9 and lighting only the left mask.
        Spawn<FastGhost>(new Vector3(-4, 1.3f, 0));
        Until(() => Game.PlayerHealth < 100, 15);
        Assert.Equal(90, Game.PlayerHealth);
        Assert.Equal("90", UI.HealthText.text);
        Assert.Equal(0.9f, UI.HpBarImage.fillAmount, 3);
        Assert.Equal(1f, UI.BMaskLeft.GetComponent<UnityEngine.UI.RawImage>().canvasAlpha, 1);
        Assert.Equal(0f, UI.BmaskRight.GetComponent<UnityEngine.UI.RawImage>().canvasAlpha);
        // The left indicator fades back to 0 within 1.1 seconds.
        Engine.Run(1.1f);
        Assert.Equal(0f, UI.BMaskLeft.GetComponent<UnityEngine.UI.RawImage>().canvasAlpha);
    }
}
