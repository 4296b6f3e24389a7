/*
 * Tests the main menu: its first state, the highscore and session event read from the prefs file,
 * the difficulty carousel, and the about pages. The pages can be turned by toggles, buttons and
 * keys. Each check runs after a click or key has been stepped, or after half a second has been
 * allowed for a page fade.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : Play
{
    [Fact]
    public void LaunchOpensTheMainMenuWithTheHighscoreAndStartsTheSession()
    {
        Launch();
        Assert.Equal(GameController.GameState.MainMenu, Game.CurrentGameState);
        Assert.True(UI.MainMenuBasePanel.activeSelf);
        Assert.False(UI.PlayerCanvas.activeSelf);
        // The prefs file was deleted, so the highscore shows 0 and the session counts as the first
        // one.
        Assert.Equal("0", UI.HighscoreText.text);
        Assert.Equal(1, Count("[event] SessionStart FirstSession"));
    }

    [Fact]
    public void ALaterLaunchReadsTheKeptHighscoreAndIsTheNextSession()
    {
        // The prefs file holds key=value lines. Session=1 marks an earlier session, and 1234567 is
        // shown with dots as thousands separators, as "1.234.567".
        File.WriteAllLines(PrefsFile, new[] { "highscore=1234567", "Session=1" });
        Launch();
        Assert.Equal("1.234.567", UI.HighscoreText.text);
        Assert.Equal(1, Count("[event] SessionStart NextSession"));
    }

    [Fact]
    public void TheDifficultyCarouselTurnsBothWaysAndWraps()
    {
        Launch();
        // The index starts at 1. Right moves it to 2 and then wraps to 0, two lefts move it 0→2→1,
        // and a third left returns it to 0.
        Assert.Equal(1, UI.cDifficultyLvl);
        Click("OnDifficultyMoveRightClick");
        Assert.Equal(2, UI.cDifficultyLvl);
        // Slot 2 shows the name of the current level, while the glow sprite uses a 1-based number:
        // index 2 gives "Difficulty3".
        Assert.Equal("Hard", UI.ListDiffButtons[2].GetComponent<Text>().text);
        Assert.Equal("Difficulty3", UI.DiffucultyGlowImage.sprite.name);
        Click("OnDifficultyMoveRightClick");
        Assert.Equal(0, UI.cDifficultyLvl);
        Click("OnDifficultyMoveLeftClick");
        Click("OnDifficultyMoveLeftClick");
        Assert.Equal(1, UI.cDifficultyLvl);
        Click("OnDifficultyMoveLeftClick");
        Assert.Equal("Easy", UI.ListDiffButtons[2].GetComponent<Text>().text);
        // At index 0, slot 0 is hidden.
        Assert.False(UI.ListDiffButtons[0].activeSelf);
    }

    [Fact]
    public void AboutPagesTurnByButtonsKeysAndToggles()
    {
        Launch();
        Click("SelectAboutToggleNext");
        // Half a second lets the page fade finish before the active panels are compared.
        Engine.Run(0.5f);
        Assert.Equal(new[] { false, true, false }, UI.AboutPanelGroups.Select(p => p.activeSelf));
        // Each page view logs SettingStateChanged with the page index.
        Assert.Equal(1, Count("[event] SettingStateChanged Page View 1"));
        Click("OnAboutToggleChanged", "AboutToggle0");
        Engine.Run(0.5f);
        Assert.Equal(new[] { true, false, false }, UI.AboutPanelGroups.Select(p => p.activeSelf));
        Click("SelectAboutToggleNext");
        // After Next moves to page 1, two presses of N end on page 2 and M then lands on page 0.
        Key(KeyCode.N);
        Key(KeyCode.N);
        Engine.Run(0.5f);
        Assert.Equal(2, UI.AboutPanelCurrentToggle);
        Assert.True(UI.AboutPanelToggles[2].isOn);
        Key(KeyCode.M);
        Engine.Run(0.5f);
        Assert.Equal(0, UI.AboutPanelCurrentToggle);
        Click("OnAboutToggleChanged", "AboutToggle2");
        Engine.Run(0.5f);
        Assert.Equal(new[] { false, false, true }, UI.AboutPanelGroups.Select(p => p.activeSelf));
        Assert.Equal(1f, UI.AboutPanelGroups[2].GetComponent<CanvasGroup>().alpha);
        // Clicking the toggle of the page already shown keeps that page visible and logs a second
        // View 2 event.
        Click("OnAboutToggleChanged", "AboutToggle2");
        Engine.Run(0.5f);
        Assert.True(UI.AboutPanelGroups[2].activeSelf);
        Assert.Equal(2, Count("[event] SettingStateChanged Page View 2"));
    }
}
