using UnityEngine;

/// <summary>
/// A behaviour that creates itself, on an object kept across scene loads, the first time Me is
/// used, and again once the previous one has been destroyed.
/// </summary>
public class SingletonAuto<T> : MonoBehaviour where T : MonoBehaviour
{
	static T me;

	public static T Me
	{
		get
		{
			if (me == null)
			{
				GameObject go = new GameObject(typeof(T).Name);
				DontDestroyOnLoad(go);
				me = go.AddComponent<T>();
			}
			return me;
		}
	}
}
