// Stand-in for the Everyplay SDK (screen recording and sharing): keeps the recording state, raises
// its events and prints a line per call.
using System;
using UnityEngine;

public static class Everyplay
{
    /// <summary>Whether the device can record; the host may say it can't.</summary>
    public static bool supported = true;
    internal static bool recording, paused;

    public static event Action RecordingStarted;
    public static event Action RecordingStopped;
    public static event Action<bool> ReadyForRecording;

    public static bool IsSupported() => supported;
    public static bool IsRecording() => recording;
    public static bool IsPaused() => paused;

    public static void StartRecording()
    {
        recording = true;
        paused = false;
        Say("StartRecording");
        RecordingStarted?.Invoke();
    }

    public static void StopRecording()
    {
        recording = paused = false;
        Say("StopRecording");
        RecordingStopped?.Invoke();
    }

    public static void PauseRecording()
    {
        paused = true;
        Say("PauseRecording");
    }

    public static void ResumeRecording()
    {
        paused = false;
        Say("ResumeRecording");
    }

    public static void Show() => Say("Show");
    public static void ShowSharingModal() => Say("ShowSharingModal");

    static void Say(string call) => Debug.Log("[Everyplay] " + call);
}
