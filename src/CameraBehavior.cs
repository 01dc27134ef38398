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
		StartCoroutine(KickCoroutine(() => new Vector3(Random.Range(-kickSize, kickSize), Random.Range(-kickSize, kickSize), 0f)));
	}

	public void Push(float angle)
	{
		Vector3 offset = new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad), 0f) * kickSize;
		StartCoroutine(KickCoroutine(() => offset));
	}

	// Moves the camera by the offset for a moment, then back to where it rests.
	private IEnumerator KickCoroutine(System.Func<Vector3> offset)
	{
		for (float timer = 0f; timer < kickLength; timer += Time.deltaTime)
		{
			transform.position = restPosition + offset();
			yield return null;
		}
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
