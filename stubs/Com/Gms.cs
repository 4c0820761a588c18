// Stand-in for the Android Google Play services types that the bindings in src/Com name
// (Com.Google.Android.Gms…). Nothing calls their members, so they are bare declarations.

namespace Com.Google.Android.Gms.Common.Api
{
    public class Status
    {
    }

    public class PendingResult<R>
    {
    }

    public class GoogleApiClient
    {
    }
}

namespace Com.Google.Android.Gms.Games.Stats
{
    public class Stats_LoadPlayerStatsResultObject
    {
    }
}
