using UnityEngine;

public class GameManager : MonoBehaviour
{
	public static GameManager instance;

	/// <summary>
	/// One inactive bike per kind, in the order of UIManager's bikes.
	/// </summary>
	public GameObject[] bikes;
	/// <summary>
	/// The last checkpoint the bike passed.
	/// </summary>
	public Transform checkPoint;
	public bool isCheckPointCleard;

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Puts a new bike of the selected kind at the last checkpoint in place of the crashed one.
	/// </summary>
	public void GenrateNewBike()
	{
		if (BikeController.instance)
		{
			Destroy(BikeController.instance.gameObject);
		}

		GameObject bike = (GameObject) Instantiate(bikes[PlayerPrefs.GetInt("SelectBike", 0)]);
		bike.transform.position = checkPoint.position;
		bike.SetActive(true);
	}
}
