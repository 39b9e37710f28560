using UnityEngine;

/// <summary>
/// Plays the background music, by its index.
/// </summary>
public class BGSound : AudioPlayer<BGSound> {

	public void AudioPlayBG (int index) {
		Play (index);
	}
}
