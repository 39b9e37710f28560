using System;

/// <summary>
/// The player's name and ID for multiplayer (PlayerPrefrence.MyFBInfo).
/// </summary>
[Serializable]
public class FBInfo {
	public string Name;
	public string ID;
}
