namespace GooglePlayGames.BasicApi {
/// <summary>
/// Some of the desired leaderboards in leaderboard queries.
/// </summary>
public enum LeaderboardCollection {

  /// <summary>
  /// Public leaderboards.
  /// </summary>
  Public = 1,

  /// <summary>
  /// Leaderboards tailored to given player.
  /// </summary>
  Social = 2
}
}
