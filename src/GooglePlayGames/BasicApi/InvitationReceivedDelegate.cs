namespace GooglePlayGames.BasicApi {

using GooglePlayGames.BasicApi.Multiplayer;

/// <summary>
/// Delegate to process invitation notifications.
/// </summary>
public delegate void InvitationReceivedDelegate(Invitation invitation,
                                               bool shouldAutoAccept);
}
