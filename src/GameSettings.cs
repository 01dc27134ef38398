using UnityEngine;

public class GameSettings : MonoBehaviour
{
	public void SwitchShots()
	{
		Switch("shotsOn");
	}

	public void SwitchMusic()
	{
		Switch("musicOn");
	}

	private void Switch(string key)
	{
		bool isOn = PlayerPrefs.HasKey(key) ? PlayerPrefs.GetInt(key) == 1 : true;
		PlayerPrefs.SetInt(key, isOn ? 0 : 1);
		PlayerPrefs.Save();
		Gameplay.Instance.UpdateSoundSettings();
	}
}
