/*
 * Starts Umeng analytics with the app key and channel set on the component in Start, then forwards
 * custom events and level start, finish and fail markers to Umeng by their name strings.
 */
using UnityEngine;

public class UmengEngine : MonoBehaviour {

    public string appId;
    public string channel;

    // Use this for initialization
    void Start()
    {
        Umeng.Analytics.StartWithAppKeyAndChannelId(appId,channel);
        Debug.Log("start umeng engine id:" + appId + " channel:" + channel);
	}

    public void Event(string ev)
    {
        Umeng.Analytics.Event(ev);
    }

    public void StartLv(string lv)
    {
        Umeng.GA.StartLevel(lv);
    }

    public void FinishLv(string lv)
    {
        Umeng.GA.FinishLevel(lv);
    }

    public void FailedLv(string lv)
    {
        Umeng.GA.FailLevel(lv);
    }

    }
