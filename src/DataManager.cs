using UnityEngine;

/// <summary>
/// Level progress: which level buttons are locked, the best stars per level and the highest
/// completed level.
/// </summary>
public static class DataManager
{
	public const int MAX_LEVEL = 30;

	/// <summary>
	/// Shows the lock, the second child that UIManager.OnLevelSelect checks, on each level button
	/// after reachedLevel and hides it on the others.
	/// </summary>
	public static void OnStart(int reachedLevel)
	{
		GameObject[] levels = UIManager.instance.Levels;
		for (int i = 0; i < levels.Length; i++)
		{
			levels[i].transform.GetChild(1).gameObject.SetActive(i + 1 > reachedLevel);
		}
	}

	/// <summary>
	/// Keeps the best stars under the level's name and the highest completed level under
	/// "LevelCompleted", unlocks the next level and returns the new reached level.
	/// </summary>
	public static int OnLevelComplete(int level, string levelName, int stars)
	{
		if (stars > PlayerPrefs.GetInt(levelName, 0))
		{
			PlayerPrefs.SetInt(levelName, stars);
		}

		if (level > PlayerPrefs.GetInt("LevelCompleted", 0))
		{
			PlayerPrefs.SetInt("LevelCompleted", level);
		}

		int reachedLevel = PlayerPrefs.GetInt("LevelCompleted") + 1;
		OnStart(reachedLevel);
		return reachedLevel;
	}
}
