// Stand-in for the ad service: a rewarded video is always ready, and an interstitial is printed, not shown.
using UnityEngine;

public class AdsManager : BaseGameManager<AdsManager>
{
	public bool IsVideoReady()
	{
		return true;
	}

	public void ShowInterstitial()
	{
		Player.Print("ad interstitial");
	}
}
