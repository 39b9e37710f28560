using UnityEngine;

/// <summary>
/// Plays clips, by their index, through its AudioSource: the base of SFX and BGSound.
/// </summary>
public class AudioPlayer<T> : Singleton<T> where T : MonoBehaviour {

	public AudioSource Source;
	public AudioClip[] Clips = new AudioClip[0];

	/// <summary>
	/// An index with no clip plays nothing. Mute follows the saved setting.
	/// </summary>
	protected void Play (int index) {
		if (index < 0 || index >= Clips.Length) {
			return;
		}
		Source.mute = Singleton<GUtility>.Me.PProgress.IsMute;
		Source.clip = Clips [index];
		Source.Play ();
	}
}
