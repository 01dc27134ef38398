using UnityEngine;

public class SkinManager : BaseGameManager<SkinManager>
{
	[SerializeField] private string defaultSkinName;

	public string GetCurrentSkinName()
	{
		return PlayerPrefs.HasKey("currentSkinName") ? PlayerPrefs.GetString("currentSkinName") : defaultSkinName;
	}
}
