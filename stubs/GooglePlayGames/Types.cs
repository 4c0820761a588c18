// Stand-in for types of the Google Play Games plug-in that the files in src/GooglePlayGames name
// and that nothing calls: bare declarations. The sign-in and leaderboard stand-in is
// PlayGamesPlatform.cs.

namespace GooglePlayGames
{
    public class TokenClient
    {
    }
}

// Declaring this namespace also gives src the namespace GooglePlayGames.Native that it names.
namespace GooglePlayGames.Native.PInvoke
{
    public class PlatformConfiguration
    {
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum CommonStatusCodes
    {
    }

    public enum ResponseStatus
    {
    }

    public class PlayerStats
    {
    }

    public class PlayGamesClientConfiguration
    {
    }
}

namespace GooglePlayGames.BasicApi.Events
{
    public interface IEvent
    {
    }
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
    public class TurnBasedMatch
    {
    }

    public class Invitation
    {
    }
}

namespace GooglePlayGames.BasicApi.Nearby
{
    public class EndpointDetails
    {
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public interface IConflictResolver
    {
    }

    public interface ISavedGameMetadata
    {
    }
}
