// Stand-in for the Google Mobile Ads full-screen ads (GoogleMobileAds.Api), with only the calls
// AdsManager makes: an ad loads at once; showing it prints a line to UnityEngine.Engine.Out and
// closes it at once (a rewarded ad reports its reward as it closes); a shown ad must be loaded
// again, and showing one that isn't loaded does nothing.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class InterstitialAd
    {
        private bool loaded;

        public event EventHandler<EventArgs> OnAdClosed;

        public void LoadAd(AdRequest request)
        {
            loaded = true;
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            if (!loaded)
                return;
            loaded = false;
            Engine.Out.WriteLine("ad: interstitial shown");
            if (OnAdClosed != null)
                OnAdClosed(this, EventArgs.Empty);
        }
    }

    public class RewardedAd
    {
        private bool loaded;

        public event EventHandler<EventArgs> OnUserEarnedReward;
        public event EventHandler<EventArgs> OnAdClosed;

        public void LoadAd(AdRequest request)
        {
            loaded = true;
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        /// <summary>
        /// The player watches to the end, so the reward is earned, then the ad closes.
        /// </summary>
        public void Show()
        {
            if (!loaded)
                return;
            loaded = false;
            Engine.Out.WriteLine("ad: rewarded shown");
            if (OnUserEarnedReward != null)
                OnUserEarnedReward(this, EventArgs.Empty);
            if (OnAdClosed != null)
                OnAdClosed(this, EventArgs.Empty);
        }
    }
}
