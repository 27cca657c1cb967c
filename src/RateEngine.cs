/*
 * Shows a rate dialog and keeps its state in PlayerPrefs: last_show_time holds a millisecond time
 * as a string, and is_rated becomes 1 once the user accepts. Start wires the two buttons and, when
 * autoCheck is on, runs checkShowTime.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class RateEngine : MonoBehaviour
{
	public bool autoCheck = true;
	public GameObject rateDlg;

	public int dayInterval = 3;
	const long sDayInMillySecond = 86400000;
	const long sDebugValue = 1000;
	const bool sIsDebug = false;

	public UnityEngine.UI.Button okBtn;

	public Button noBtn;
	public string googleUrl;
	public string iTuneUrl;
	public string amazonUrl;

	public bool showAgainAfterReview = false;

	long lastShowTime;

	public static bool sRateShowed = false;

	void Start () 
	{
    	CheckGameObject(rateDlg);
    	CheckGameObject(okBtn);
    	CheckGameObject(noBtn);
		
		okBtn.onClick.AddListener(OnOkBtnClick);
		noBtn.onClick.AddListener(OnNoBtnClick);
		if (autoCheck) {
			checkShowTime();
		}
		
	}

	/// <summary>
	/// With dayInterval 3 the gap must exceed 3 × 86400000 = 259200000 ms; the first run with no
	/// stored time only records it, so this check does not show the dialog then.
	/// </summary>
	public void checkShowTime() {
		int is_rated = PlayerPrefs.GetInt("is_rated", 0);
		if (is_rated == 1 && !showAgainAfterReview) {
			return;
		}
		
		long curTime = TimeHelper.getCurTimeInMillySecond();
        getLastShowTime();

        if (lastShowTime == 0)
        {
            setLastShowTime();
        }
        else
        {
            if (curTime - lastShowTime > dayInterval * sDayInMillySecond)
            {
                showRateDlg();
            }
        }
    }

    private void getLastShowTime()
    {
        // A missing or unparsable value leaves lastShowTime unchanged, which on a fresh instance
        // is 0 and leads checkShowTime to record the time instead of showing.
        string lastTimeStr = PlayerPrefs.GetString("last_show_time");

        if (string.IsNullOrEmpty(lastTimeStr))
        {
            return;
        }

        try
        {
            lastShowTime = Convert.ToInt64(lastTimeStr);
            Debug.Log("getLastShowTime:" + lastShowTime);
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
        }

    }
    
    private void setLastShowTime()
    {
        lastShowTime = TimeHelper.getCurTimeInMillySecond();
        PlayerPrefs.SetString("last_show_time", string.Empty+lastShowTime);
    }

    void CheckGameObject(UnityEngine.Object obj)
    {
        if(obj == null)
            Debug.LogException(new UnityException("checkGameObject error"));
    }

    public void showRateDlg() 
    {
        rateDlg.SetActive(true);
        setLastShowTime();
		sRateShowed = true;
    }

    void dismissRateDlg()
    {
        rateDlg.SetActive(false);
    }

    void OnOkBtnClick()
    {
        Application.OpenURL(googleUrl);
        // Marking the app as rated stops later checkShowTime calls from showing the dialog unless
        // showAgainAfterReview is set.
        PlayerPrefs.SetInt("is_rated", 1);
        dismissRateDlg();
    }

    void OnNoBtnClick()
    {
        dismissRateDlg();
    }
}
