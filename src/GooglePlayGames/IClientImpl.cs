/*
 * Declares platform-specific operations behind a native API client pointer: popup gravity, loading
 * player stats with a CommonStatusCodes result, building a PlatformConfiguration from the client
 * configuration, and creating a TokenClient. ReportProgress carries an ID, a progress value and a
 * completion callback.
 */
using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.Native;
using GooglePlayGames.Native.PInvoke;

namespace GooglePlayGames
{

    internal delegate void ReportProgress(string id, double progress,
        System.Action<bool> callback);

    internal interface IClientImpl
    {
        void SetGravityForPopups(IntPtr apiClient, Gravity gravity);

        void GetPlayerStats(IntPtr apiClientPtr,
            Action<CommonStatusCodes, PlayerStats> callback);
        
        PlatformConfiguration CreatePlatformConfiguration(PlayGamesClientConfiguration clientConfig);
        
        TokenClient CreateTokenClient(bool reset);

    }
}
