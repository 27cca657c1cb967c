/*
 * Wraps the Everyplay recording plugin behind an on/off switch that persists in PlayerPrefs under
 * "EveryPlaySwitch" and is reported to Umeng analytics whenever it changes. Awake subscribes
 * logging handlers to Everyplay's events and OnDestroy removes them, while Start publishes the
 * component through the static sInstance and loads the saved switch, so sInstance stays null until
 * Start has run.
 */
using UnityEngine;

public class EveryplayEngine : MonoBehaviour
{
    public static EveryplayEngine sInstance;
    /// <summary>
    /// Mirrors the saved switch; it is false until Start reads it, and a missing key defaults to 0,
    /// which means off.
    /// </summary>
    bool isOn;

	void Awake()
	{
		Everyplay.RecordingStarted += RecordingStartedDelegate;
		Everyplay.RecordingStopped += RecordingStoppedDelegate;
		Everyplay.ReadyForRecording += OnReadyForRecording;
	}

	void OnDestroy()
	{
		Everyplay.RecordingStarted -= RecordingStartedDelegate;
		Everyplay.RecordingStopped -= RecordingStoppedDelegate;
		Everyplay.ReadyForRecording -= OnReadyForRecording;
	}

    void Start()
    {
        sInstance = this;
        isOn = PlayerPrefs.GetInt("EveryPlaySwitch", 0) == 1;
    }

    /// <summary>
    /// Updates the flag at once and persists it as 1 or 0, but does not stop or pause a recording
    /// that is already running.
    /// </summary>
    public void setSwitch(bool svalue)
    {
        isOn = svalue;
        if (svalue)
        {
            PlayerPrefs.SetInt("EveryPlaySwitch",1);

            Umeng.Analytics.Event("SwitchOn");
        }
        else
        {
            PlayerPrefs.SetInt("EveryPlaySwitch", 0);

            Umeng.Analytics.Event("SwitchOff");
        }

        Debug.Log("setSwitch" + svalue);
    }

    public bool isRecordOn()
    {
        return isOn;
    }

	public void RecordingStartedDelegate()
	{
		Debug.Log("Recording was started");
	}

	public void RecordingStoppedDelegate()
	{
		Debug.Log("Recording ended");
	}

	public void OnReadyForRecording(bool enabled)
	{
		if(enabled)
		{
			
		}
	}

    public void StartRecord()
    {
        // The recording controls do nothing unless the device supports Everyplay and the switch is
        // on; only StopRecord also stops a recording that runs after the switch went off.
        if (Everyplay.IsSupported() && isOn)
        {
            Everyplay.StartRecording();
            return;
        }
    }

    public void StopRecord()
    {
        if (Everyplay.IsSupported() && Everyplay.IsRecording())
        {
            Everyplay.StopRecording();
            return;
        }
    }

    public void PauseRecord()
    {
        if (Everyplay.IsSupported() && Everyplay.IsRecording() && isOn)
        {
            Everyplay.PauseRecording();
            return;
        }
    }

    public void ResumeRecord()
    {
        if (Everyplay.IsSupported() && Everyplay.IsPaused() && isOn)
        {
            Everyplay.ResumeRecording();
            return;
        }
    }

    public void ShowEveryplay()
    {
        Everyplay.Show();
    }

    /// <summary>
    /// Opens the sharing dialog without checking the switch, device support or whether anything was
    /// recorded.
    /// </summary>
    public void ShareRecord()
    {
        Everyplay.ShowSharingModal();
    }
}
