using UnityEngine;
using System.Collections;

public class CameraBehavior : BaseSceneManager<CameraBehavior>
{
	[SerializeField] private GameObject fog;
	[SerializeField] private float upOffset;
	[SerializeField] private float kickSize;
	[SerializeField] private float kickLength;

	private Vector3 restPosition;

	private void Awake()
	{
		restPosition = transform.position;
	}

	public void SetFogEnabled(bool isEnabled)
	{
		fog.SetActive(isEnabled);
	}

	public void Shake()
	{
		Push(Random.Range(0, 360));
	}

	// Moves the camera that way for a moment, then back to where it rests.
	public void Push(float angle)
	{
		StartCoroutine(PushCoroutine(new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad), 0f) * kickSize));
	}

	private IEnumerator PushCoroutine(Vector3 offset)
	{
		transform.position = restPosition + offset;
		yield return new WaitForSeconds(kickLength);
		transform.position = restPosition;
	}

	public void Up()
	{
		restPosition = restPosition + new Vector3(0f, upOffset, 0f);
		transform.position = restPosition;
	}

	public void Down()
	{
		restPosition = restPosition - new Vector3(0f, upOffset, 0f);
		transform.position = restPosition;
	}
}
