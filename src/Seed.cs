using UnityEngine;
using System.Collections;
using Spine.Unity;

public class Seed : MonoBehaviour
{
	public SeedType seedType;
	public SeedState seedState;
	public int wormSize;
	[SerializeField] private float openTime;
	[SerializeField] private float closedTime;
	[SerializeField] private float respawnTime;
	[SerializeField] private GameObject hull;
	[SerializeField] private GameObject worm;
	[SerializeField] private SkeletonAnimation ufo;

	// A seed with both times opens and closes in turn, open first; others stay open.
	public bool IsOpened()
	{
		return openTime <= 0f || closedTime <= 0f || Time.time % (openTime + closedTime) < openTime;
	}

	public float HowIsPointIn(Vector3 point)
	{
		return (transform.position - point).magnitude;
	}

	public void KickHull()
	{
		seedState = SeedState.Untouched;
		hull.SetActive(false);
	}

	public void WasEaten()
	{
		gameObject.SetActive(false);
		if (seedType == SeedType.Respawn)
		{
			seedState = SeedState.Respawn;
			// Runs on the level, since a hidden seed runs no coroutine of its own.
			Gameplay.Instance.GetCurrentLevel().StartCoroutine(RespawnCoroutine());
		}
		else
		{
			seedState = SeedState.Eaten;
		}
	}

	private IEnumerator RespawnCoroutine()
	{
		yield return new WaitForSeconds(respawnTime);
		seedState = SeedState.Untouched;
		gameObject.SetActive(true);
	}

	public void WasShoot()
	{
		WasEaten();
	}

	// The UFO leaves the seed, which is about to be hidden, and flies on its own.
	public SkeletonAnimation TakeUFO()
	{
		ufo.transform.parent = null;
		ufo.gameObject.SetActive(true);
		return ufo;
	}

	public void WormEaten()
	{
		seedState = SeedState.Untouched;
		worm.SetActive(false);
	}

	public enum SeedType
	{
		Good,
		Bad,
		Bomb,
		UFO,
		Fire,
		Freeze,
		Laser,
		Color,
		Respawn,
	}

	public enum SeedState
	{
		Untouched,
		Hull,
		Worm,
		Eaten,
		Respawn,
	}
}
