/// <summary>
/// Score goals unlock at or above their value, combination goals on an exact match; social goals
/// (like, follow, sign-in) are reported by their ID.
/// </summary>
public enum AchievementType {
	Score,
	Combination,
	Social
}
