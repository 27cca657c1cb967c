using UnityEngine;

/// <summary>
/// The bike in play. The level's play raises score and coinsCollected.
/// </summary>
public class BikeController : MonoBehaviour
{
	public static int score;
	public static int coinsCollected;
	public static BikeController instance;

	public GameObject characterRagdoll;

	void Awake()
	{
		instance = this;
	}
}
