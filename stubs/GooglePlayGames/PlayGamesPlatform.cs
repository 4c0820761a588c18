// Stand-in for the Google Play Games sign-in and leaderboard service (GooglePlayGames.PlayGamesPlatform),
// with only the calls GPGSManager makes: a local player signs in, reported scores are kept in memory
// for the run, and showing a leaderboard prints it to UnityEngine.Engine.Out. Sign-in succeeds unless
// a test sets FailSignIn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        /// <summary>
        /// For tests only: while true, every sign-in fails. The game never sets it.
        /// </summary>
        public static bool FailSignIn { get; set; }

        private static PlayGamesPlatform instance;

        private const string localPlayerName = "Player";
        private bool authenticated;
        // Leaderboard id -> player name -> best score.
        private readonly Dictionary<string, Dictionary<string, long>> leaderboards = new Dictionary<string, Dictionary<string, long>>();

        public static PlayGamesPlatform Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Starts the service for this run of the app: nobody is signed in and no score is kept yet.
        /// </summary>
        public static PlayGamesPlatform Activate()
        {
            instance = new PlayGamesPlatform();
            return instance;
        }

        public bool IsAuthenticated()
        {
            return authenticated;
        }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = !FailSignIn;
            callback(authenticated);
        }

        /// <summary>
        /// Keeps the signed-in player's best score on the leaderboard; fails when nobody is signed in.
        /// </summary>
        public void ReportScore(long score, string leaderboardId, Action<bool> callback)
        {
            if (!authenticated)
            {
                callback(false);
                return;
            }
            Dictionary<string, long> scores;
            if (!leaderboards.TryGetValue(leaderboardId, out scores))
            {
                scores = new Dictionary<string, long>();
                leaderboards[leaderboardId] = scores;
            }
            long best;
            if (!scores.TryGetValue(localPlayerName, out best) || score > best)
                scores[localPlayerName] = score;
            callback(true);
        }

        /// <summary>
        /// Prints the leaderboard, best score first, one "rank. player score" line each.
        /// </summary>
        public void ShowLeaderboardUI(string leaderboardId)
        {
            if (!authenticated)
                return;
            Engine.Out.WriteLine("leaderboard " + leaderboardId);
            Dictionary<string, long> scores;
            if (!leaderboards.TryGetValue(leaderboardId, out scores))
                return;
            int rank = 1;
            foreach (KeyValuePair<string, long> entry in scores.OrderByDescending(e => e.Value))
            {
                Engine.Out.WriteLine("  " + rank + ". " + entry.Key + " " + entry.Value);
                rank++;
            }
        }
    }
}
