using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class Level : MonoBehaviour
{
	[SerializeField] private Transform centerOfTheWorld;
	[SerializeField] private Transform fruit;
	[SerializeField] protected float spin;
	[SerializeField] private List<Seed> seeds;
	[SerializeField] private List<Transform> henHolders;
	[SerializeField] private Insect insect;
	[SerializeField] private List<GameObject> hull;
	[SerializeField] private ParticleSystem chips;
	public float seedsWidth;
	[SerializeField] private float bombRadius;
	[SerializeField] private float shrinkStep;
	[SerializeField] private float colorSwitchLength;
	[SerializeField] private float colorSwitchDisappearLength;
	[SerializeField] private FruitType fruitType;
	[SerializeField] private bool fog;
	[SerializeField] private Gameplay.TutorialType tutorialType;
	[SerializeField] private float timeFor3Stars;
	[SerializeField] private float timeFor2Stars;

	private int goodSeedsOnStart;
	private int seedsLeft;
	private float colorSwitchTimer = 0f;

	private void Awake()
	{
		goodSeedsOnStart = seeds.FindAll(seed => seed.seedType == Seed.SeedType.Good || seed.seedType == Seed.SeedType.Respawn).Count;
		seedsLeft = goodSeedsOnStart;
	}

	private void Update()
	{
		if (!Gameplay.Instance.IsPaused())
		{
			centerOfTheWorld.rotation = Quaternion.Euler(0f, 0f, centerOfTheWorld.rotation.eulerAngles.z + spin * Time.deltaTime);
		}
	}

	public Transform GetCenterOfTheWorld()
	{
		return centerOfTheWorld;
	}

	public List<Seed> GetAllSeeds()
	{
		return seeds;
	}

	public Transform GetHenHolder(Vector3 position)
	{
		Transform nearest = henHolders[0];
		foreach (Transform holder in henHolders)
		{
			if ((holder.position - position).magnitude < (nearest.position - position).magnitude)
			{
				nearest = holder;
			}
		}
		return nearest;
	}

	public Insect GetInsect()
	{
		return insect;
	}

	public Vector3 GetStartPosition()
	{
		return transform.position;
	}

	public FruitType GetFruitType()
	{
		return fruitType;
	}

	public bool HasFog()
	{
		return fog;
	}

	public Gameplay.TutorialType GetTutorialType()
	{
		return tutorialType;
	}

	public float GetTimeFor3Stars()
	{
		return timeFor3Stars;
	}

	public float GetTimeFor2Stars()
	{
		return timeFor2Stars;
	}

	public int GoodSeedsOnStart()
	{
		return goodSeedsOnStart;
	}

	public int SeedsLeft()
	{
		return seedsLeft;
	}

	public void GoodSeedEaten()
	{
		seedsLeft--;
	}

	public bool IsSeedAccesible(Seed seed)
	{
		return seed.gameObject.activeSelf;
	}

	public void WormEaten(int coins)
	{
		PlayerPrefs.SetInt("coins", PlayerPrefs.GetInt("coins") + coins);
		PlayerPrefs.Save();
	}

	public bool HullPresent()
	{
		return hull.Exists(piece => piece.activeSelf);
	}

	// Knocks off the hull piece within reach; a peck with no piece there is a fail.
	public bool HullPecked(Vector3 position)
	{
		foreach (GameObject piece in hull)
		{
			if (piece.activeSelf && (piece.transform.position - position).magnitude < seedsWidth)
			{
				piece.SetActive(false);
				return false;
			}
		}
		return true;
	}

	public void FailAttack()
	{
		chips.Play();
	}

	public void ShrinkFruit(Seed seed)
	{
		fruit.localScale = fruit.localScale - new Vector3(shrinkStep, shrinkStep, 0f);
	}

	public void BombExplode(Seed bomb)
	{
		foreach (Seed seed in seeds)
		{
			if (seed != bomb && IsOnTheFruit(seed) && seed.HowIsPointIn(bomb.transform.position) < bombRadius)
			{
				Blast(seed);
			}
		}
	}

	// Takes each seed within reach of the line from the laser seed through the centre, on both sides.
	public void LaserHuyak(Seed laser)
	{
		Vector3 direction = centerOfTheWorld.position - laser.transform.position;
		foreach (Seed seed in seeds)
		{
			Vector3 offset = seed.transform.position - laser.transform.position;
			if (seed != laser && IsOnTheFruit(seed) &&
			    System.Math.Abs(direction.x * offset.y - direction.y * offset.x) / direction.magnitude < seedsWidth)
			{
				Blast(seed);
			}
		}

		if (seedsLeft <= 0)
		{
			Gameplay.Instance.Finish(false);
		}
	}

	private bool IsOnTheFruit(Seed seed)
	{
		return seed.seedState != Seed.SeedState.Eaten && seed.seedState != Seed.SeedState.Respawn && IsSeedAccesible(seed);
	}

	private void Blast(Seed seed)
	{
		if (seed.seedType == Seed.SeedType.Good || seed.seedType == Seed.SeedType.Respawn)
		{
			GoodSeedEaten();
		}
		seed.WasShoot();
	}

	// For a while the untouched bad seeds turn good and count as seeds left; those not eaten by
	// the end turn back.
	public void ColorSwitch()
	{
		List<Seed> switched = seeds.FindAll(seed => seed.seedType == Seed.SeedType.Bad && seed.seedState == Seed.SeedState.Untouched && IsSeedAccesible(seed));
		foreach (Seed seed in switched)
		{
			seed.seedType = Seed.SeedType.Good;
		}
		seedsLeft += switched.Count;
		Gameplay.Instance.StartColorSwitch();
		StartCoroutine(ColorSwitchCoroutine(switched));
	}

	private IEnumerator ColorSwitchCoroutine(List<Seed> switched)
	{
		for (colorSwitchTimer = colorSwitchLength; colorSwitchTimer > 0f; colorSwitchTimer -= Time.deltaTime)
		{
			yield return null;
		}
		colorSwitchTimer = 0f;

		foreach (Seed seed in switched.FindAll(seed => seed.seedState != Seed.SeedState.Eaten))
		{
			seed.seedType = Seed.SeedType.Bad;
			seedsLeft--;
		}
		Gameplay.Instance.EndColorSwitch();

		yield return new WaitForSeconds(colorSwitchDisappearLength);
		Gameplay.Instance.DisableColorSwitch();
	}

	public float GetColorSwichProgress()
	{
		return colorSwitchTimer / colorSwitchLength;
	}

	public void Clean()
	{
		StopAllCoroutines();
		colorSwitchTimer = 0f;
		foreach (Seed seed in seeds)
		{
			seed.gameObject.SetActive(false);
		}
	}

	public enum FruitType
	{
		Strawberry,
		Watermelon,
		Pea,
		Pistachio,
		Almond,
		Hazelnut,
		Durian,
		Rotator,
	}
}
