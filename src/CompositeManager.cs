using UnityEngine;

public class CompositeManager : MonoBehaviour 
{
	// Use this for initialization
    void Awake()
    {      
        // Keeps this object and its children alive across scene loads.
        DontDestroyOnLoad (gameObject);
    }

}
