using UnityEngine;

/// <summary>
/// Plays the sound effects, by their sfx index, through its AudioSource.
/// </summary>
public class SFX : Singleton<SFX> {

	public AudioSource Source;
	public AudioClip[] Clips = new AudioClip[0];

	void Awake () {
		Me = this;
	}

	/// <summary>
	/// An index with no clip plays nothing. Mute follows the saved setting.
	/// </summary>
	public void AudioPlaySFX (int index) {
		if (index < 0 || index >= Clips.Length) {
			return;
		}
		Source.mute = Singleton<GUtility>.Me.PProgress.IsMute;
		Source.clip = Clips [index];
		Source.Play ();
	}
}
