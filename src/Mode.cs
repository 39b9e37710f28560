using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A game mode. GUtility.EMode holds the configured modes (costs, colours); the player's progress
/// keeps a copy of each with its scores and match counts.
/// </summary>
[Serializable]
public class Mode {
	public GameModes ModeName;
	public int BestScore;
	/// <summary>
	/// The score of the round in progress, kept by BoardBehaviour.GenData2Save.
	/// </summary>
	public int Score;
	public int MatchWon;
	public int MatchLost;
	public int ContiWon;
	public int ContiLost;
	public int LastPowerCost;
	public int LastUndoCost;
	public int CoinAwarded;
	public int PowerCost;
	public int UndoCost;
	public bool IsMultiplyer;
	public Color CmnMenuBGColor;
	public List<Achievement> Achievements = new List<Achievement> ();

	/// <summary>
	/// The achievements are copied too, so the copy shares nothing with the original.
	/// </summary>
	public Mode Copy () {
		Mode mode = (Mode)MemberwiseClone ();
		mode.Achievements = new List<Achievement> ();
		foreach (Achievement a in Achievements) {
			mode.Achievements.Add (a.Copy ());
		}
		return mode;
	}
}
