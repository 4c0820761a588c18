using UnityEngine;
using System;
using GoogleMobileAds.Api;

/// <summary>
/// Single ad player kept across scene loads and reached through Instance, like SoundManager. Any
/// later copy destroys itself in Awake. Shows the full-screen ad after a battle and the rewarded ads
/// for gems (0), bonus gold (1) and the fish boost (2).
/// </summary>
public class AdsManager : MonoBehaviour
{
    private static AdsManager instance;

    [Header("Reward")]
    public int rewardGem = 10;

    InterstitialAd interstitialAd;
    RewardedAd rewardedAd;
    int rewardType;
    bool rewardEarned = false;

    public static AdsManager Instance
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
            RequestInterstitialAd();
            RequestRewardedAd();
        }
        else
        {
            DestroyObject(this.gameObject);
        }
    }

    void Update()
    {
        // The ad's callbacks may come from the plug-in's own thread, so the reward is handed to
        // the game here, on the main thread.
        if (rewardEarned)
        {
            rewardEarned = false;
            GiveReward();
        }
    }

    void RequestInterstitialAd()
    {
        interstitialAd = new InterstitialAd();
        // The next ad is loaded as soon as the shown one closes.
        interstitialAd.OnAdClosed += (object sender, EventArgs args) => RequestInterstitialAd();
        interstitialAd.LoadAd(new AdRequest());
    }

    void RequestRewardedAd()
    {
        rewardedAd = new RewardedAd();
        rewardedAd.OnUserEarnedReward += (object sender, EventArgs args) => rewardEarned = true;
        rewardedAd.OnAdClosed += (object sender, EventArgs args) => RequestRewardedAd();
        rewardedAd.LoadAd(new AdRequest());
    }

    /// <summary>
    /// Shown only when an ad is loaded; otherwise the call is skipped.
    /// </summary>
    public void ShowAdmobFullBanner()
    {
        if (interstitialAd.IsLoaded())
        {
            interstitialAd.Show();
        }
    }

    /// <summary>
    /// type: 0 gem, 1 bonus gold, 2 fish boost. An ad that isn't loaded grants nothing.
    /// </summary>
    public void ShowRewardAds(int type)
    {
        if (rewardedAd.IsLoaded())
        {
            rewardType = type;
            rewardedAd.Show();
        }
    }

    void GiveReward()
    {
        if (rewardType == 0) // gem
        {
            MainManager mainManager = GameObject.Find("MainManager").GetComponent<MainManager>();
            DataManager.Instance.currentGem += rewardGem;
            // The gem button waits out the cooldown before the next ad.
            DataManager.Instance.adsLeftTime = mainManager.adsWaitTime;
            mainManager.ResetText();
            mainManager.ChangeAdsTimeText();
        }
        else if (rewardType == 1) // bonus gold
        {
            GameObject.Find("GameManager").GetComponent<GameManager>().SuccessToWatchBonusGoldAds();
        }
        else if (rewardType == 2) // fish
        {
            GameObject.Find("MainManager").GetComponent<MainManager>().ActiveFishFountain();
        }
    }
}
