/*
 * Shows either the login or the logout text, depending on whether PluginManager reports a sign-in,
 * by polling that state once a second. Polling restarts whenever the object is enabled or a login
 * succeeds or fails. Every restart stops the running coroutines first, so only one poll loop runs
 * at a time. A successful login also stores GPGS_ENABLED as 1 in PlayerPrefs.
 */
using System.Collections;
using UnityEngine;

public class GooglePlayLoginButton : MonoBehaviour {

	public TextMesh loginText;
	public TextMesh logoutText;

	// Use this for initialization
	void Start () {
		PluginManager.LoginInGCSuccessfullEvent += HandleLoginInGCSuccessfullEvent;
		PluginManager.LoginInGCFailEvent += HandleLoginInGCFailEvent;
	}

	void OnDestroy () {
		StopAllCoroutines ();

		PluginManager.LoginInGCSuccessfullEvent -= HandleLoginInGCSuccessfullEvent;
		PluginManager.LoginInGCFailEvent -= HandleLoginInGCFailEvent;
	}

	void HandleLoginInGCFailEvent ()
	{
		StopAllCoroutines ();
		StartCoroutine ("CheckLoginGPCoro");
	}

	void HandleLoginInGCSuccessfullEvent ()
	{
		PlayerPrefs.SetInt ("GPGS_ENABLED", 1);
		StopAllCoroutines ();
		StartCoroutine ("CheckLoginGPCoro");
	}

	void OnEnable () {
		StopAllCoroutines ();
		StartCoroutine("CheckLoginGPCoro");
	}

	void OnDisable () {
		StopAllCoroutines ();
	}

	IEnumerator CheckLoginGPCoro () {

		int counter = 0;

		// The counter runs from 0 through 6, giving seven checks over about seven seconds before
		// polling stops.
		while (counter <= 6) {

			SetText (PluginManager.GameCenterIsSignedIn ());
			yield return new WaitForSeconds (1f);

			counter++;
		}

		yield break;
	}

	void SetText (bool isLogIn) {
		
		// A signed-in state hides the login text and shows the logout text; any other state does
		// the reverse.
		if(isLogIn) {

			loginText.gameObject.SetActive (false);
			logoutText.gameObject.SetActive (true);
			
			return;
		}

		loginText.gameObject.SetActive (true);
		logoutText.gameObject.SetActive (false);
	}
}
