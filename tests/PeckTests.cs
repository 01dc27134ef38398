/*
 * Checks what one tap or space press does to the hen and the seeds: eating, failing on bad or
 * closed seeds, respawns, worms, hulls, insects, misses, and taps that are ignored. Each test
 * plays a level through Game.Play, then reads the printed show, hide, anim and text lines along
 * with the level's seed count.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PeckTests : Game
{
	[Fact]
	public void PlayPlacesTheLevelAndWaitsForTheTutorialAndTheHen()
	{
		PlayerPrefs.SetString("currentSkinName", "gold");
		// Unlike Play, this waits two seconds without a tap, so the tutorial hint stays up and
		// play remains paused.
		string shown = Run("start", "click Gameplay.SetLevelNumber 1", "click Gameplay.Play", "wait 2");
		foreach (string line in new[] { "WatermelonLevel", "HenSkeleton: gold", "Lamp", "CameraFog", "WatermelonBackground", "BackgroundFog", "TT_Bomb",
			"analytics Start Default 0001", "online achievement: game started" })
		{
			Assert.Contains(line, shown);
		}
		Assert.True(gameplay.IsPaused());
		Assert.Contains("hidden TT_Bomb", Run("tap", "wait 0.4"));
		// At 0.4 seconds after the tap the fruit has not turned yet; it turns once a further 0.3
		// seconds have passed and the pause is over.
		Assert.Equal(0f, level.GetCenterOfTheWorld().eulerAngles.z);
		Run("wait 0.3");
		Assert.False(gameplay.IsPaused());
		Assert.NotEqual(0f, level.GetCenterOfTheWorld().eulerAngles.z);
	}

	[Fact]
	public void GoodSeedIsEatenTheHintGoesAndStarsDrain()
	{
		Assert.Contains("shown Tap", Play(0));
		string peck = PeckAt("Good@60");
		Assert.Contains("hidden Good@60", peck);
		Assert.Contains("hidden Tap", peck);
		Assert.Equal(4, level.SeedsLeft());
		// Each 20 seconds of play hides one more star, Star3 first and then Star2.
		Assert.Contains("hidden Star3", Run("wait 20"));
		Assert.Contains("hidden Star2", Run("wait 20"));
	}

	[Fact]
	public void RespawnSeedIsCountedAndComesBack()
	{
		Play(0);
		Assert.Contains("hidden Respawn@270", PeckAt("Respawn@270"));
		Assert.Equal(4, level.SeedsLeft());
		Assert.Contains("shown Respawn@270", Run("wait 3"));
		Assert.Equal(Seed.SeedState.Untouched, FindSeed("Respawn@270").seedState);
	}

	[Theory]
	[InlineData("Bad@225")]
	[InlineData("Good@180:closed")]
	public void BadOrClosedSeedFails(string name)
	{
		Play(0);
		Assert.Contains("anim HenSkeleton: fail", PeckAt(name));
		Assert.True(gameplay.IsPaused());
		// A failed peck eats nothing, so all five seeds of level 0 still count.
		Assert.Equal(5, level.SeedsLeft());
	}

	[Fact]
	public void WormGivesItsCoinsAndTheSeedStaysBad()
	{
		Play(0);
		Assert.Contains("hidden Worm", PeckAt("Bad@135:worm"));
		Assert.Equal(Seed.SeedType.Bad, FindSeed("Bad@135:worm").seedType);
		Assert.False(gameplay.IsPaused());
		Assert.Contains("text Coins: 5", Run("start"));
	}

	[Fact]
	public void HullSeedLosesItsHullFirst()
	{
		Play(0);
		Assert.Contains("hidden Hull", PeckAt("Good@315:hull"));
		// The first peck removes only the hull, and the seed still counts until the second tap
		// eats it.
		Assert.Equal(5, level.SeedsLeft());
		Assert.Contains("hidden Good@315:hull", Run("tap"));
		Assert.Equal(4, level.SeedsLeft());
	}

	[Theory]
	[InlineData(1, "text Coins: 3", false)]
	[InlineData(2, "anim HenSkeleton: fail_fly", true)]
	public void InsectIsEaten(int levelNumber, string result, bool fails)
	{
		Play(levelNumber);
		WaitUnder(level.GetInsect().transform);
		// Space pecks like a tap; on level 1 eating the insect pays coins, while on level 2 it
		// fails the hen with the fail_fly animation.
		Assert.Contains(result, Run("space", "wait 0.1"));
		Assert.False(level.GetInsect());
		Assert.Equal(fails, gameplay.IsPaused());
	}

	[Fact]
	public void HullComesOffPieceByPieceAndAPeckBesideItFails()
	{
		Play(1);
		WaitUnder(Scene.Find("Hull@80").First().transform);
		Assert.Contains("hidden Hull@80", Run("tap"));
		Assert.Equal(4, level.SeedsLeft());
		Assert.False(gameplay.IsPaused());
		// Half a second later the tap no longer lands on the hull piece, and pecking beside it
		// fails.
		Assert.Contains("anim HenSkeleton: fail", Run("wait 0.5", "tap"));
	}

	[Theory]
	[InlineData(1, false)]
	[InlineData(2, true)]
	public void MissPlaysTheWoodSoundButOnSomeFruits(int levelNumber, bool wood)
	{
		Play(levelNumber);
		if (levelNumber == 1)
		{
			PeckHullOff();
		}
		Run("wait 0.3");
		float angle = level.GetCenterOfTheWorld().eulerAngles.z;
		string miss = Run("tap", "wait 0.1");
		Assert.Equal(wood, miss.Contains("sound Wood"));
		Assert.Equal(wood, miss.Contains("particles Dust"));
		Assert.False(gameplay.IsPaused());
		// After a wood miss on level 2 the fruit's angle reads lower than just before the tap; on
		// level 1 it does not.
		Assert.Equal(wood, level.GetCenterOfTheWorld().eulerAngles.z < angle);
	}

	[Fact]
	public void TapsNearThePauseButtonDoNotPeckButSpaceDoes()
	{
		Play(0);
		WaitUnder(FindSeed("Good@60").transform);
		// This screen point is near the pause button, so the tap pecks nothing even though the
		// seed is under the beak; space then pecks it.
		Assert.DoesNotContain("Good@60", Run("tap 1000 1700"));
		Assert.Contains("hidden Good@60", Run("space"));
	}
}
