/*
 * Checks the power-up seeds, each one taken by pecking it: bomb, laser, color switch, freeze, fire
 * and UFO. Bar reads a named UI Image's fill amount, which shows how much of a timed power is
 * left, and the checks combine that with printed events, the seed count, the time scale and the
 * music pitch.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PowerTests : Game
{
	private static float Bar(string name)
	{
		return Scene.Find(name).OfType<Image>().First().fillAmount;
	}

	[Fact]
	public void BombTakesTheSeedsInItsRadiusAndLaserThoseOnItsLine()
	{
		Play(1);
		PeckHullOff();
		PeckAt("Good@60");
		string bomb = PeckAt("Bomb@0");
		Assert.Contains("hidden Good@20", bomb);
		Assert.Contains("hidden Good@340", bomb);
		Assert.DoesNotContain("Good@90", bomb);
		// Only Good@90 is left after the bomb, because it lies outside the bomb's reach and waits
		// for the laser.
		Assert.Equal(1, level.SeedsLeft());
		string laser = PeckAt("Laser@270");
		Assert.Contains("hidden Good@90", laser);
		Assert.Equal(Seed.SeedState.Untouched, FindSeed("Bad@150").seedState);
		Assert.Contains("particles Konfeti", laser);
	}

	[Fact]
	public void ColorSwitchTurnsTheBadSeedsGoodForAWhile()
	{
		Play(1);
		PeckHullOff();
		string appear = PeckAt("Color@180");
		Assert.Contains("anim ColorSwitch: appear", appear);
		Assert.Contains("anim ColorSwitch then: idle", appear);
		// The count rises because the switched bad seeds now count as seeds to eat.
		Assert.Equal(6, level.SeedsLeft());
		Assert.Contains("hidden Bad@150", PeckAt("Bad@150"));
		Assert.False(gameplay.IsPaused());
		Assert.Equal(5, level.SeedsLeft());
		// The bar drains with time, so just after a peck it reads between 0.7 and 0.9.
		Assert.InRange(Bar("ColorSwitchBar"), 0.7f, 0.9f);
		Assert.Contains("anim ColorSwitch: disappear", Run("wait 4.3"));
		// When the switch ends, the uneaten Bad@210 turns back to bad and drops out of the count,
		// taking it from 5 to 4.
		Assert.Equal(4, level.SeedsLeft());
		Assert.Equal(Seed.SeedType.Bad, FindSeed("Bad@210").seedType);
		Assert.Equal(0f, Bar("ColorSwitchBar"));
		Assert.Contains("hidden ColorSwitch", Run("wait 0.5"));
	}

	[Fact]
	public void FreezeHalvesTheSpeedForFiveRealSeconds()
	{
		Play(2);
		Assert.Contains("shown Freeze", PeckAt("Freeze@120"));
		AudioSource music = Scene.Find("Music").OfType<AudioSource>().First();
		Assert.Equal(0.8f, music.pitch);
		float angle = level.GetCenterOfTheWorld().eulerAngles.z;
		Run("wait 1");
		// With time slowed, the fruit turns about 30 degrees in this one second.
		Assert.Equal(30f, angle - level.GetCenterOfTheWorld().eulerAngles.z, 1);
		Assert.InRange(Bar("FreezeBar"), 0.75f, 0.85f);
		// The effect lasts five seconds: after waits of 1 and 3.9 seconds it is still shown, and
		// the next 0.1 seconds hides it.
		Assert.DoesNotContain("hidden Freeze", Run("wait 3.9"));
		Assert.Contains("hidden Freeze", Run("wait 0.1"));
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(1f, music.pitch);
	}

	[Fact]
	public void FirePecksTheNextSixGoodSeedsButNoBadOneNorOneUnderTheInsect()
	{
		Play(2);
		Assert.Contains("shown Trail", PeckAt("Fire@180"));
		Assert.Contains("hidden Good@260", Run("wait 1.3"));
		// Fire has eaten Good@260, one of its six seeds, which leaves 5/6 of its bar.
		Assert.Equal(5f / 6f, Bar("FireBar"), 3);
		string fire = Run("tap", "wait 0.1");
		Assert.DoesNotContain("sound Wood", fire);
		fire += Run("wait 4");
		Assert.Contains("hidden Trail", fire);
		// The remaining good seeds are eaten in turning order, running on past Good@340 to
		// Good@20.
		Assert.Equal(new[] { "Good@280", "Good@300", "Good@320", "Good@340", "Good@20" }, Regex.Matches(fire, "hidden (Good@\\d+)").Select(m => m.Groups[1].Value));
		Assert.Equal(1, level.SeedsLeft());
		Assert.False(gameplay.IsPaused());
	}

	[Fact]
	public void UfoShootsFiveGoodSeedsAndItsWinStopsIt()
	{
		Play(2);
		PeckAt("Good@20");
		PeckAt("Good@340");
		string ufo = PeckAt("UFO@60") + Run("wait 12");
		Assert.Equal(5, Regex.Matches(ufo, "sound UfoAttack").Count);
		Assert.Contains("particles Konfeti", ufo);
		// Only one disappear animation plays, at the win, even though five shots were fired.
		Assert.Single(Regex.Matches(ufo, "anim Space: disappear"));
	}

	[Fact]
	public void ASecondUfoSendsTheFirstAway()
	{
		Play(2);
		string ufo = PeckAt("UFO@60") + PeckAt("UFO@100") + Run("wait 12");
		// The second UFO replaces the first, so still only five shots are fired in total.
		Assert.Equal(5, Regex.Matches(ufo, "sound UfoAttack").Count);
		Assert.Equal(2, level.SeedsLeft());
	}
}
