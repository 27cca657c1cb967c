using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds the start scene as the example does, on PlayerPrefs cleared per test, and drives it as
/// a player would; what the game logs is kept in log.
/// </summary>
public abstract class Play
{
	protected readonly List<string> log = new List<string>();
	protected Scene scene;

	protected Play()
	{
		PlayerPrefs.DeleteAll();
		RateEngine.sRateShowed = false;
	}

	/// <summary>
	/// Builds the scene, applies "Type.member=value" settings, activates it and runs a frame.
	/// </summary>
	protected void Begin(params string[] settings)
	{
		scene = new Scene();
		Application.logMessageReceived += (message, stackTrace, type) => log.Add(message);
		foreach (string setting in settings)
		{
			string[] parts = setting.Split('=', 2);
			scene.Set(parts[0], parts[1]);
		}
		scene.Start();
		scene.Wait(0.1f);
	}

	protected void Press(string method, params string[] words) => scene.Press(method, words);

	protected bool Active(string name) => scene.Find(name).activeInHierarchy;

	protected string Label(string name) => scene.Find(name).GetComponent<UILabel>().text;

	protected int Cash => CashManager.staticInstance.getCash();

	protected void LoadLevel(int level)
	{
		Press("UIManager.OnLevelSelect", "Level" + level);
		scene.Wait(6);
	}

	/// <summary>
	/// Completes the level in play with that score; the seed picks OnGameComplete's ad branch
	/// (0: admob, 1: the video interstitial, 2: the purchase promo).
	/// </summary>
	protected void Complete(int score, int seed = 0)
	{
		BikeController.score = score;
		Random.InitState(seed);
		Press("UIManager.OnGameComplete");
		scene.Wait(score / 20 / 40f + 0.5f);
	}
}
