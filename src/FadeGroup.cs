using UnityEngine;

/// <summary>
/// A group of objects faded together (GUtility.FadeObject).
/// </summary>
public class FadeGroup : MonoBehaviour {
}
