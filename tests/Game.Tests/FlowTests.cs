/*
 * Tests how the game moves between states after death, pause, the results screen and quitting.
 * Each test drives the scene through Play's helpers and then checks the game state, the panels,
 * the time scale and how many FastGhosts are alive. Die is the shared step that ends a running
 * game. Most button clicks are followed by Engine.Run(1) so that the transition can finish before
 * anything is checked.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class FlowTests : Play
{
    private void Die()
    {
        // K drops health to 0 (see RulesTests), so a running game has to land in GameEnd right
        // after this key.
        Key(KeyCode.K);
        Assert.Equal(GameController.GameState.GameEnd, Game.CurrentGameState);
    }

    [Fact]
    public void RestartClearsTheMonstersAndPlaysAgain()
    {
        Launch();
        StartGame();
        // The test places two ghosts on opposite sides, 8 units away, so that the restart has more
        // than one monster to clear.
        Spawn<FastGhost>(new Vector3(0, 1.3f, 8));
        Spawn<FastGhost>(new Vector3(0, 1.3f, -8));
        Die();
        Click("OnRestartButtonClick");
        Engine.Run(1);
        Assert.Equal(GameController.GameState.Game, Game.CurrentGameState);
        Assert.Equal(100, Game.PlayerHealth);
        // The scene objects and the spawner's counter are checked separately, because Spawn in
        // Play updates both of them by hand.
        Assert.Empty(Object.FindObjectsOfType<FastGhost>());
        Assert.Equal(0, EnemySpawner.Instance.CurrentEnemyCount);
        // Four more seconds of frames give exactly one new Countess, which shows that spawning
        // starts again after the restart.
        Engine.Run(4);
        Assert.Single(Object.FindObjectsOfType<FastGhost>());
    }

    [Fact]
    public void MainMenuFromTheResultsStopsTheGame()
    {
        Launch();
        StartGame();
        Die();
        Click("OnMainMenuButtonClick");
        Engine.Run(1);
        Assert.Equal(GameController.GameState.MainMenu, Game.CurrentGameState);
        Assert.True(UI.MainMenuBasePanel.activeSelf);
        Assert.False(UI.PanelGameEnd.activeSelf);
        // Ten seconds in the menu with no ghost show that the spawner stays stopped once the game
        // is left.
        Engine.Run(10);
        Assert.Empty(Object.FindObjectsOfType<FastGhost>());
    }

    [Fact]
    public void PauseFreezesTheGameUntilResumedByButtonOrF10()
    {
        Launch();
        StartGame();
        Click("OnPauseGameClick");
        Assert.True(UI.PausedPanel.activeSelf);
        Assert.False(UI.PauseButton.activeSelf);
        Assert.Equal(0, Time.timeScale);
        // With timeScale at 0, ten seconds of frames still bring no spawn.
        Engine.Run(10);
        Assert.Empty(Object.FindObjectsOfType<FastGhost>());
        Click("OnResumeButtonClick");
        Assert.False(UI.PausedPanel.activeSelf);
        Assert.Equal(1, Time.timeScale);
        // F10 toggles pause from the keyboard, so the second press resumes the game.
        Key(KeyCode.F10);
        Assert.True(Game.Pause);
        Assert.Equal(0, Time.timeScale);
        Key(KeyCode.F10);
        Assert.Equal(1, Time.timeScale);
        Engine.Run(4);
        Assert.Single(Object.FindObjectsOfType<FastGhost>());
    }

    [Fact]
    public void MainMenuFromPauseUnpausesAndLeavesTheGame()
    {
        Launch();
        StartGame();
        Click("OnPauseGameClick");
        // The object name picks the pause panel's own main-menu button, which calls the same
        // handler as the button on the results panel.
        Click("OnMainMenuButtonClick", "PauseMainMenuButton");
        Engine.Run(1);
        // Leaving through the menu has to reset timeScale to 1, or the menu would stay frozen.
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(GameController.GameState.MainMenu, Game.CurrentGameState);
        Assert.False(UI.PausedPanel.activeSelf);
    }

    [Fact]
    public void F11ClearsThePrefsAndF12SetsAHighscore()
    {
        Launch();
        // F12 writes a highscore of 20000 into the prefs file, and F11 then empties the file
        // completely.
        Key(KeyCode.F12);
        Assert.Contains("highscore=20000", File.ReadAllLines(PrefsFile));
        Key(KeyCode.F11);
        Assert.Empty(File.ReadAllLines(PrefsFile));
    }

    [Fact]
    public void QuitSendsThePlayTime()
    {
        Launch();
        Engine.Run(2);
        Engine.Quit();
        // The prefs file was deleted at setup, so the launch counts as the first session. The
        // expected elapsed time reads Time.time after the quit, so the line matches only if the
        // game logs that exact value once.
        Assert.Equal(1, Count("[event] PlayTime FirstSession " + (Time.time - Game.GameStartTime)));
    }
}
