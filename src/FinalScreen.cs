using UnityEngine;
using System.Collections.Generic;

public class FinalScreen : MonoBehaviour
{
	[SerializeField] private GameObject failed;
	[SerializeField] private GameObject passed;
	[SerializeField] private List<GameObject> starIcons;
	[SerializeField] private GameObject newBest;

	public void Init(bool isFailed, int oldStars, int newStars)
	{
		failed.SetActive(isFailed);
		passed.SetActive(!isFailed);
		for (int i = 0; i < starIcons.Count; i++)
		{
			starIcons[i].SetActive(i < newStars);
		}
		newBest.SetActive(newStars > oldStars);
	}
}
