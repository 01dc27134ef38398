using UnityEngine;

public class MusicManager : BaseGameManager<MusicManager>
{
	[SerializeField] private AudioSource music;

	public void SetPitch(float pitch)
	{
		music.pitch = pitch;
	}

	public void LevelStarted()
	{
		music.Play();
	}
}
