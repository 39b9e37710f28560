using UnityEngine;

/// <summary>
/// Plays the sound effects, by their sfx index.
/// </summary>
public class SFX : AudioPlayer<SFX> {

	public void AudioPlaySFX (int index) {
		Play (index);
	}
}
