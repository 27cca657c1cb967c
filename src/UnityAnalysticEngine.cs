/*
 * Starts Unity Analytics with the component's project id and sends a game_start event.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Cloud.Analytics;

public class UnityAnalysticEngine : MonoBehaviour {

    public string project_id;

	// Use this for initialization
	void Start () {

        UnityAnalytics.StartSDK(project_id);
		sendEvent ("game_start", null, null, 0);
	}

	public void sendEvent(string eventName, string[] keys, string[] values, int size)
	{
		IDictionary<string, object> eventData = new Dictionary<string, object> ();

		// Only the first size pairs are read, so size 0, as in Start, sends an empty dictionary,
		// and a repeated key makes Add throw.
		for (int i = 0; i < size; i++)
		{
			eventData.Add (keys[i], values[i]);
		}

		UnityAnalytics.CustomEvent (eventName, eventData);
	}

}
