using UnityEngine;
using System.Collections.Generic;

public class BackgroundSwitcher : BaseSceneManager<BackgroundSwitcher>
{
	// One background a fruit type, in the order of Level.FruitType.
	[SerializeField] private List<GameObject> backgrounds;
	[SerializeField] private GameObject fog;

	public void SetBackground(Level.FruitType fruitType, bool hasFog)
	{
		for (int i = 0; i < backgrounds.Count; i++)
		{
			backgrounds[i].SetActive(i == (int) fruitType);
		}
		fog.SetActive(hasFog);
	}
}
