using UnityEngine;

public class BaseGameManager<T> : BaseSceneManager<T> where T : MonoBehaviour
{
	public static T GetInstance()
	{
		return Instance;
	}

	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}
}
