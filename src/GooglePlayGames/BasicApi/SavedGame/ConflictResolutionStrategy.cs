namespace GooglePlayGames.BasicApi.SavedGame {

  /// <summary>
  /// Conflict resolution strategy.
  /// </summary>
  public enum ConflictResolutionStrategy {
    /// <summary>
    /// Uses the version with the longest playtime to resolve a conflict.
    /// </summary>
    UseLongestPlaytime,

    /// <summary>
    /// Uses the original version to resolve a conflict.
    /// </summary>
    UseOriginal,

    /// <summary>
    /// Uses the unmerged version to resolve a conflict.
    /// </summary>
    UseUnmerged,

    /// <summary>
    /// Use the manual strategy. This callback will be executed again with this
    /// same strategy. The ConflictDelegate data will all be available at that
    /// time for resolution.
    /// </summary>
    UseManual,

    /// <summary>
    /// Use the last known good version of this save.
    /// </summary>
    UseLastKnownGood,

    /// <summary>
    /// Check the play games backend. If there is a recording that was more
    /// recent than either of the versions present in the conflict, the recorded
    /// version will be used otherwise the most recent version based on the
    /// device time will be used.
    /// </summary>
    UseMostRecentlySaved
  }
}
