using UnityEngine;

public class ConfigEngine : MonoBehaviour
{
	public string iconUrl;
	public string storeUrl;

	/// <summary>
	/// In icon mode, shows the promotion icon at game over.
	/// </summary>
	public void onGameOver()
	{
		PromoteEngine promote = PromoteEngine.sInstance;
		if (promote && promote.mMode == PromoteEngine.PromoteMode.MODE_ICON)
		{
			promote.setupGameOverPanel();
			promote.onLoadIconConfig(iconUrl, storeUrl);
		}
	}
}
