using UnityEngine;

public class BaseSceneManager<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;

	// Found on first use rather than in Awake, since a subclass may declare its own Awake; a
	// destroyed instance of an earlier scene counts as none.
	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<T>();
			}
			return instance;
		}
	}
}
