// Stand-in for the GameAnalytics plug-in (GameAnalyticsSDK): prints each progression event instead of sending it.
using UnityEngine;

namespace GameAnalyticsSDK
{
	public enum GAProgressionStatus
	{
		Start,
		Complete,
		Fail,
	}

	public static class GameAnalytics
	{
		public static void NewProgressionEvent(GAProgressionStatus status, string progression01, string progression02)
		{
			Player.Print("analytics " + status + " " + progression01 + " " + progression02);
		}
	}
}
