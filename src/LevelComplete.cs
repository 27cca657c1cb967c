using UnityEngine;

public class LevelComplete : MonoBehaviour
{
	public static LevelComplete instance;

	/// <summary>
	/// Three stars, each with the filled star as child 0 carrying a TweenScale.
	/// </summary>
	public GameObject[] stars;
	public UILabel score;

	void Awake()
	{
		instance = this;
	}
}
