/*
 * Survives scene loads and keeps retrying in-app purchase setup until PluginManager raises its
 * success event, then unsubscribes and destroys itself. After a 5 s realtime wait, each loop pass
 * skips setup while the layer is "Game Play". With a connection, it initialises billing with the
 * locally stored Google public key, calls InitInapps and waits 5 s. Without one, it waits 1 s.
 */
using UnityEngine;
using System.Collections;

public class InAppsRefresh : MonoBehaviour {

	void Awake() {
		DontDestroyOnLoad (this.gameObject);

		PluginManager.InitInappsSuccessfullEvent += InitInappsSuccessfull;
		StartCoroutine (TryInitInApps ());
	}

	void InitInappsSuccessfull () {
		StopAllCoroutines ();

		PluginManager.InitInappsSuccessfullEvent -= InitInappsSuccessfull;
		Destroy (this.gameObject);
	}

	IEnumerator TryInitInApps () {

		yield return new WaitForSecondsRealtime (5f);
		while (true) {

			if(!IxlaVel.Gaming.Engine.GameEngine.CurrentLayer.Equals("Game Play")) {

				if (IxlaVel.Gaming.Engine.GameEngine.IsInternetConnection()) {

					ForceInitBilling ();
					PluginManager.InitInapps (GUtility.InAppKeys);
					yield return new WaitForSecondsRealtime (5f);

				} else {
					yield return new WaitForSecondsRealtime (1f);
				}
			}

			// Every pass ends with this extra 5 s wait, so a connected attempt is followed by
			// about 10 s before the next one.
			yield return new WaitForSecondsRealtime (5f);
		}
	}

	void ForceInitBilling () {
		string googlePublicKey = PluginManager.GetLocalParameter ("Google_PublicKey");

		Prime31.GoogleIAB.init (googlePublicKey);
	}
}
