using UnityEngine;

public class SoundManger : MonoBehaviour
{
	public static SoundManger instance;

	public AudioSource engineSound;
	public AudioSource starSound;

	void Awake()
	{
		instance = this;
	}

	public void EngineSound()
	{
		Play(engineSound);
	}

	public void StarSound()
	{
		Play(starSound);
	}

	/// <summary>
	/// Plays only while the "SOUND" setting, set by UIManager.OnSoundOnOff, is "ON".
	/// </summary>
	void Play(AudioSource sound)
	{
		if (PlayerPrefs.GetString("SOUND") == "ON")
		{
			sound.Play();
		}
	}
}
