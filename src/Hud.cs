using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;

public class Hud : MonoBehaviour
{
	// One panel a tutorial type, in the order of Gameplay.TutorialType.
	[SerializeField] private List<GameObject> tutorials;
	[SerializeField] private GameObject tap;
	[SerializeField] private Image starsBar;
	[SerializeField] private List<GameObject> starIcons;
	[SerializeField] private Image colorSwitchBar;
	[SerializeField] private Image freezeBar;
	[SerializeField] private Image fireBar;
	[SerializeField] private ParticleSystem konfeti;
	[SerializeField] private GameObject revivePanel;

	public IEnumerator ShowTutorialCoroutine(Gameplay.TutorialType tutorialType)
	{
		tutorials[(int) tutorialType].SetActive(true);
		do
		{
			yield return null;
		}
		while (!Input.GetMouseButtonDown(0) && !Input.GetKeyDown(KeyCode.Space));
		tutorials[(int) tutorialType].SetActive(false);
	}

	public void SetPowerups(float colorSwitch, float freeze, float fire)
	{
		colorSwitchBar.fillAmount = colorSwitch;
		freezeBar.fillAmount = freeze;
		fireBar.fillAmount = fire;
	}

	public void SetStarsProgress(int stars, float progress)
	{
		starsBar.fillAmount = progress;
		for (int i = 0; i < starIcons.Count; i++)
		{
			starIcons[i].SetActive(i < stars);
		}
	}

	public void SetTapVisible(bool isVisible)
	{
		tap.SetActive(isVisible);
	}

	public void Konfeti()
	{
		konfeti.Play();
	}

	public void ShowRevive()
	{
		revivePanel.SetActive(true);
	}

	// The revive panel's two buttons.
	public void Revive()
	{
		revivePanel.SetActive(false);
		Gameplay.Instance.Revive();
	}

	public void Decline()
	{
		revivePanel.SetActive(false);
		Gameplay.Instance.ShowFinalScreen(true);
	}
}
