namespace GooglePlayGames.BasicApi {
/// <summary>
/// Time filter for loading scores.
/// </summary>
public enum LeaderboardTimeSpan {

  /// <summary>
  /// Daily scores.
  /// </summary>
  Daily = 1,

  /// <summary>
  /// Weekly scores.
  /// </summary>
  Weekly = 2,

  /// <summary>
  /// All-time scores. This is the recommended time span.
  /// </summary>
  AllTime = 3,
}
}
