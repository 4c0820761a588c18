namespace GooglePlayGames.BasicApi {
/// <summary>
/// Where to start the leaderboard query.
/// </summary>
public enum LeaderboardStart {

  /// <summary>
  /// Start at top of the leaderboard.
  /// </summary>
  TopScores = 1,

  /// <summary>
  /// Start with logged in player centered in the leaderboard.
  /// </summary>
  PlayerCentered = 2
}
}
