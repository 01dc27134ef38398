using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class PhotoLab : MonoBehaviour
{
	[SerializeField] private Text levelText;
	[SerializeField] private Text message;
	[SerializeField] private List<GameObject> starIcons;

	public void SharePhotoLevels(int level, int stars, string text)
	{
		levelText.text = "Level " + level;
		message.text = text;
		for (int i = 0; i < starIcons.Count; i++)
		{
			starIcons[i].SetActive(i < stars);
		}
	}
}
