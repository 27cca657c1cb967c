/*
 * Awake copies the instance's debugSetting into the static isDebugSetting.
 */
using UnityEngine;

public class Initializer : MonoBehaviour
{
	public static bool isDebugSetting;

	public bool debugSetting;

	void Awake()
	{
		isDebugSetting = debugSetting;
	}
}
