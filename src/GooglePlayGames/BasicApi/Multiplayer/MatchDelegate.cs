namespace GooglePlayGames.BasicApi.Multiplayer {

/// <summary>
/// Delegate for match callbacks.
/// </summary>
public delegate void MatchDelegate(TurnBasedMatch match,
                                  bool shouldAutoLaunch);
}
