/*
 * Labels the button SELECT for an owned or free bike, else shows the bike's price.
 */
using UnityEngine;

public class SelectBikeButton : MonoBehaviour
{
	public UILabel label;

	public void setButtonPrice(int price, bool owned)
	{
		if (owned || price == 0)
		{
			label.text = "SELECT";
		}
		else
		{
			label.text = price.ToString();
		}
	}
}
