namespace GooglePlayGames.BasicApi.Events {
/// <summary>
/// Describes the visibility of an event that the player must meet
/// for the event to count toward goals.
/// </summary>
public enum EventVisibility {

  /// <summary>
  /// Only visible to the player once unlocked.
  /// </summary>
  Hidden = 1,

  /// <summary>
  /// Visible to the player even before unlocked.
  /// </summary>
  Revealed = 2
}
}
