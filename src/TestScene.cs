/*
 * Writes "MainMenu" to the log every frame; Start does nothing.
 */
using UnityEngine;

public class TestScene : MonoBehaviour 
{
	void Start () {
	
	}
	
	void Update () {

		Debug.Log ("MainMenu");
	
	}
}
