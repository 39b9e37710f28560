using UnityEngine;

/// <summary>
/// A behaviour of which the scene holds one, reached through Me. Awake sets Me; a subclass
/// with its own Awake sets Me itself.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	public static T Me;

	protected virtual void Awake()
	{
		Me = this as T;
	}
}
