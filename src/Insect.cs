using UnityEngine;

public class Insect : MonoBehaviour
{
	[SerializeField] private bool isGood;

	public bool IsGood()
	{
		return isGood;
	}

	public float HowIsPointIn(Vector3 point)
	{
		return (transform.position - point).magnitude;
	}

	public void WasEaten()
	{
		Destroy(gameObject);
	}
}
