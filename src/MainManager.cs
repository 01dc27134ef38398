using UnityEngine;
using UnityEngine.SceneManagement;

public class MainManager : BaseGameManager<MainManager>
{
	private RestartType currentRestartType = RestartType.RT_Start;

	public RestartType GetCurrentRestartType()
	{
		return currentRestartType;
	}

	public void Restart(RestartType restartType)
	{
		currentRestartType = restartType;
		SceneManager.LoadScene("Gameplay");
	}
}
