/*
 * The result of a player-stats load: the Status inherited from Result plus the loaded PlayerStats.
 */
using Com.Google.Android.Gms.Common.Api;
using GooglePlayGames.BasicApi;
using Com.Google.Android.Gms.Games.Stats;

namespace Com.Google.Android.Gms.Games.Stats
{
	public interface Stats_LoadPlayerStatsResult : global::Com.Google.Android.Gms.Common.Api.Result
	{
		
		global::GooglePlayGames.BasicApi.PlayerStats getPlayerStats();
	}
}
