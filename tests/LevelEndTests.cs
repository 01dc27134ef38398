/*
 * Plays levels to their end and checks both the printed events and the progress saved afterwards:
 * a win's stars and unlock, the fail screen, the one-time revive offer and the results-screen
 * buttons. WinLevel1 replays one fixed path through level 1, so several tests depend on that
 * level's seed layout.
 */
using UnityEngine;
using Xunit;

public class LevelEndTests : Game
{
	// Level 1: the hull, then Good@60, the bomb (Good@20, Good@340) and the laser (Good@90) win it.
	private string WinLevel1(float wait)
	{
		Play(1);
		// This extra wait is what lowers the star count: the theory expects 0 seconds to give 3
		// stars, and 30 or 60 seconds to give 2.
		Run("wait " + wait);
		PeckHullOff();
		PeckAt("Good@60");
		PeckAt("Bomb@0");
		// Only the last peck and the wait after it are returned, since that is where the win
		// screens appear.
		return PeckAt("Laser@270") + Run("wait 1.5");
	}

	[Theory]
	[InlineData(0, "", 3)]
	[InlineData(30, "", 2)]
	[InlineData(60, "02", 2)]
	public void WinGivesStarsForTheTimeAndUnlocksTheNextLevel(float wait, string saved, int stars)
	{
		PlayerPrefs.SetString("stars", saved);
		PlayerPrefs.SetInt("update03Shown", 1);
		string win = WinLevel1(wait);
		Assert.Contains("shown Passed", win);
		Assert.Contains("shown FinalStar" + stars, win);
		Assert.DoesNotContain("shown FinalStar" + (stars + 1), win);
		// With saved stars "02", level 1 already reads 2, so a 2-star win is no improvement and
		// neither the leaderboard post nor NewBest is expected; an empty saved string expects
		// both.
		Assert.Equal(saved == "", win.Contains("online leaderboard: " + stars + " stars"));
		Assert.Equal(saved == "", win.Contains("shown NewBest"));
		Assert.Contains("ad interstitial", win);
		// A fresh start reads the progress back, so the checks below prove the win was stored and
		// not just shown.
		Run("start");
		Assert.Equal(stars, gameplay.GetStarsOnLevel(1));
		Assert.Equal(2, gameplay.GetLastLevelUnlocked());
	}

	[Fact]
	public void FailWithManySeedsLeftShowsTheFailScreen()
	{
		Play(0);
		string fail = PeckAt("Bad@225") + Run("wait 1.3");
		Assert.DoesNotContain("RevivePanel", fail);
		Assert.Contains("shown Failed", fail);
		Assert.Contains("analytics Fail Default 0000", fail);
		Assert.Equal(0, gameplay.GetLastLevelUnlocked());
	}

	[Theory]
	[InlineData("Revive")]
	[InlineData("Decline")]
	public void ReviveIsOfferedOnceNearTheEnd(string button)
	{
		Play(1);
		PeckHullOff();
		PeckAt("Good@60");
		PeckAt("Bomb@0");
		// With only a few seeds left, this bad peck offers a revive instead of the fail screen
		// that level 0 shows with many seeds left.
		Assert.Contains("shown RevivePanel", PeckAt("Bad@210") + Run("wait 0.3"));
		string answer = Run("click Hud." + button, "wait 1");
		Assert.Contains("hidden RevivePanel", answer);
		Assert.Equal(button == "Decline", answer.Contains("shown Failed"));
		if (button == "Revive")
		{
			Assert.False(gameplay.IsPaused());
			// A second bad peck after reviving goes straight to the fail screen, so the offer
			// comes once per play.
			string fail = PeckAt("Bad@150") + Run("wait 1.3");
			Assert.DoesNotContain("RevivePanel", fail);
			Assert.Contains("shown Failed", fail);
		}
	}

	[Fact]
	public void ResultsScreenSharesShowsGamePassedAndReplays()
	{
		WinLevel1(0);
		string share = Run("click Gameplay.SharePhoto");
		Assert.Contains("shown PhotoLab", share);
		Assert.Contains("text PhotoLevel: Level 1", share);
		Assert.Contains("I passed level 1 in", share);
		Assert.Contains("shown PhotoStar3", share);
		Assert.Contains("shown GamePassed", Run("click Gameplay.ShowGamePassedScreen", "wait 0.5"));
		Assert.Contains("shown WatermelonLevel", Run("click Gameplay.Restart RT_Gameplay", "wait 1"));
	}
}
