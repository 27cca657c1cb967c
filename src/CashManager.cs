/*
 * Reads and writes the cash total straight through the PlayerPrefs key "Cash", which is 0 when
 * unset; deductCash is AddCash of the negated amount.
 */
using UnityEngine;

/// <summary>
/// The player's saved cash total.
/// </summary>
public class CashManager : MonoBehaviour
{
	public static CashManager staticInstance;

	void Awake()
	{
		staticInstance = this;
	}

	public int getCash()
	{
		return PlayerPrefs.GetInt("Cash", 0);
	}

	public void AddCash(int cash)
	{
		PlayerPrefs.SetInt("Cash", getCash() + cash);
	}

	public void deductCash(int cash)
	{
		AddCash(-cash);
	}
}
