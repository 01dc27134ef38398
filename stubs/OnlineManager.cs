// Stand-in for the online games service (achievements, leaderboard, cloud save): prints what it would send.
using UnityEngine;

public class OnlineManager : BaseGameManager<OnlineManager>
{
	public void GameStartedAchievement()
	{
		Player.Print("online achievement: game started");
	}

	public void LevelPassedAchievement(int level)
	{
		Player.Print("online achievement: level " + level + " passed");
	}

	public void SaveToGP()
	{
		Player.Print("online cloud save");
	}

	public void ReportStars(int stars)
	{
		Player.Print("online leaderboard: " + stars + " stars");
	}
}
