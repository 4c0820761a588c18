using UnityEngine;
using GooglePlayGames;

/// <summary>
/// Single Play Games helper kept across scene loads and reached through Instance, like SoundManager.
/// Any later copy destroys itself in Awake. Posts the stage to the leaderboard and shows it.
/// </summary>
public class GPGSManager : MonoBehaviour
{
    private static GPGSManager instance;

    public static GPGSManager Instance
    {
        get
        {
            return instance;
        }
    }

    void Awake()
    {
        if (instance == null)
        {
            DontDestroyOnLoad(this.gameObject);
            instance = this;
            PlayGamesPlatform.Activate();
        }
        else
        {
            DestroyObject(this.gameObject);
        }
    }

    /// <summary>
    /// Signs in first when needed; a failed sign-in is counted in loginFailCount and saved.
    /// </summary>
    public void PostRankScoreToLeaderBoard()
    {
        if (PlayGamesPlatform.Instance.IsAuthenticated())
        {
            ReportScoreAndShowLeaderBoard();
            return;
        }

        PlayGamesPlatform.Instance.Authenticate((bool success) =>
        {
            if (success)
            {
                ReportScoreAndShowLeaderBoard();
            }
            else
            {
                DataManager.Instance.loginFailCount++;
                SaveAndLoad.Instance.SaveData();
            }
        });
    }

    void ReportScoreAndShowLeaderBoard()
    {
        PlayGamesPlatform.Instance.ReportScore(DataManager.Instance.currentStage, GPGSIds.leaderboard_frontier, (bool success) =>
        {
            PlayGamesPlatform.Instance.ShowLeaderboardUI(GPGSIds.leaderboard_frontier);
        });
    }
}
