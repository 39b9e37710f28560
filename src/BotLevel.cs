using System;

/// <summary>
/// A level of the multiplayer bot (GUtility.BotTypes).
/// </summary>
[Serializable]
public class BotLevel {
}
