using UnityEngine;
using UnityEngine.UI;

public class MoneyBar : MonoBehaviour
{
	[SerializeField] private Text text;

	private void Update()
	{
		text.text = PlayerPrefs.GetInt("coins").ToString();
	}

	public void SetTextColor(Color color)
	{
		text.color = color;
	}
}
