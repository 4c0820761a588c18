/// <summary>
/// Holds game-services identifier constants, here a single leaderboard ID string.
/// </summary>
public static class GPGSIds
{
public const string leaderboard_frontier = "LEADERBOARD_ID_PLACEHOLDER";
}
