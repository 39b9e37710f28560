/*
 * Shows each listed splash image at full alpha, holds for time seconds, fades them out over 0.3 s,
 * then deactivates its own object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class SplashFade : MonoBehaviour {

	public List<Image> listSplashes;
	public float time = 2f;


	IEnumerator Start() {

		foreach (Image im in listSplashes)
			im.CrossFadeAlpha(1f, 0f, true);
		
		yield return new WaitForSeconds(time);

		foreach (Image im in listSplashes)
			im.CrossFadeAlpha(0f, 0.3f, true);
		
		yield return new WaitForSeconds(0.3f);
		this.gameObject.SetActive (false);
	}
}
