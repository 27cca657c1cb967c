/*
 * Show sets the message, then activates the dialog that holds it.
 */
using UnityEngine;

public class WarnDialog : MonoBehaviour
{
	public GameObject dialog;
	public UILabel message;

	public void Show(string text)
	{
		message.text = text;
		dialog.SetActive(true);
	}
}
