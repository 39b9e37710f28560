using UnityEngine;

/// <summary>
/// A multiplayer player's picture on the game over screen (GameOverMenu.MeImage, OpImage).
/// </summary>
public class MPUserFind : MonoBehaviour {
}
