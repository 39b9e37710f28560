using UnityEngine;

/// <summary>
/// Plays the background music, by its index, through its AudioSource.
/// </summary>
public class BGSound : Singleton<BGSound> {

	public AudioSource Source;
	public AudioClip[] Clips = new AudioClip[0];

	void Awake () {
		Me = this;
	}

	/// <summary>
	/// An index with no clip plays nothing. Mute follows the saved setting.
	/// </summary>
	public void AudioPlayBG (int index) {
		if (index < 0 || index >= Clips.Length) {
			return;
		}
		Source.mute = Singleton<GUtility>.Me.PProgress.IsMute;
		Source.clip = Clips [index];
		Source.Play ();
	}
}
