/*
 * Checks start-up and menu flow: progress restored from preferences, the update screen on the
 * first start only, restarts into a chosen screen, menus behind a fade, pause, sound switches, and
 * how levels are stored and described. Each test drives the scene with start, click and wait
 * commands and checks the printed lines or Gameplay's getters.
 */
using UnityEngine;
using Xunit;

public class StartAndMenusTests : Game
{
	[Fact]
	public void StartRestoresProgressAndShowsTheUpdateScreenOnce()
	{
		PlayerPrefs.SetString("stars", "0312");
		PlayerPrefs.SetInt("lastLevelUnlocked", 4);
		PlayerPrefs.SetInt("currentLevelNumber", 2);

		string first = Run("start");
		Assert.Contains("shown UpdateScreen", first);
		Assert.DoesNotContain("shown StartScreen", first);
		// The saved current level 2 is not used; start opens the last unlocked level, 4.
		Assert.Equal(4, gameplay.GetLevelNumber());
		Assert.Equal(4, gameplay.GetLastLevelUnlocked());
		// Stars are read per level from the string: level 3 takes its fourth character, 2, and
		// level 4, past the end of the string, gives 0.
		Assert.Equal(2, gameplay.GetStarsOnLevel(3));
		Assert.Equal(0, gameplay.GetStarsOnLevel(4));

		// A second start sees the update screen as already shown, so the start screen appears
		// instead.
		string second = Run("start");
		Assert.Contains("shown StartScreen", second);
		Assert.DoesNotContain("UpdateScreen", second);
	}

	[Theory]
	[InlineData(RestartType.RT_Gameplay, "shown Hud")]
	[InlineData(RestartType.RT_Levels, "shown LevelScreen")]
	[InlineData(RestartType.RT_Skins, "shown Skins")]
	public void RestartLoadsTheSceneIntoItsScreen(RestartType restartType, string screen)
	{
		PlayerPrefs.SetInt("lastLevelUnlocked", 1);
		Run("start", "click Gameplay.SetLevelNumber 0");
		string restart = Run("click Gameplay.Restart " + restartType, "wait 0.3");
		Assert.Contains(screen, restart);
		Assert.DoesNotContain("shown StartScreen", restart);
		// Only a gameplay restart keeps level 0; a restart to the levels or skins screen sets the
		// level to the last unlocked one, 1.
		Assert.Equal(restartType == RestartType.RT_Gameplay ? 0 : 1, gameplay.GetLevelNumber());
	}

	[Fact]
	public void MenusOpenAndCloseBehindTheFade()
	{
		Run("start", "wait 0.5");
		// A tenth of a second after the click the fade is still running, so the menu has not
		// appeared yet.
		Assert.DoesNotContain("Modes", Run("click Gameplay.OpenModes", "wait 0.1"));
		Assert.Matches("hidden StartScreen\\s+shown Modes\\s+hidden Fade", Run("wait 0.5"));
		Assert.Matches("(?s)shown Fade.*shown StartScreen\\s+hidden Modes\\s+hidden Fade", Run("click Gameplay.CloseModes", "wait 1"));
	}

	[Fact]
	public void PauseStopsPlayAndHidesTheMoneyBar()
	{
		Play(0);
		Assert.False(gameplay.IsPaused());
		Assert.Contains("hidden MoneyBar", Run("click Gameplay.Pause"));
		float angle = level.GetCenterOfTheWorld().eulerAngles.z;
		Run("wait 1");
		Assert.Equal(angle, level.GetCenterOfTheWorld().eulerAngles.z);
		Assert.Contains("shown MoneyBar", Run("click Gameplay.UnPause"));
		Assert.False(gameplay.IsPaused());
	}

	[Fact]
	public void SettingsSwitchMutesItsGroupUntilSwitchedBack()
	{
		Run("start", "click Gameplay.OpenSettings", "wait 1");
		Assert.Contains("mixer MusicVolume -80 dB", Run("click GameSettings.SwitchMusic"));
		Assert.Contains("mixer ShotsVolume -80 dB", Run("click GameSettings.SwitchShots"));
		// The muted music setting survives a fresh start.
		Assert.Contains("mixer MusicVolume -80 dB", Run("start"));
		Assert.Contains("mixer MusicVolume 0 dB", Run("click GameSettings.SwitchMusic"));
	}

	[Fact]
	public void LevelNumberIsSavedAndLevelsAreDescribed()
	{
		Run("start", "click Gameplay.SetLevelNumber 4");
		Assert.Equal(4, PlayerPrefs.GetInt("currentLevelNumber"));
		Assert.Equal(Level.FruitType.Watermelon, gameplay.GetLevelFruitType(4));
		Assert.True(gameplay.DoesLevelHasFog(4));
		Assert.Equal(Level.FruitType.Rotator, gameplay.GetLevelFruitType(Gameplay.levelsCount - 2));
		Assert.False(gameplay.DoesLevelHasFog(0));
	}
}
