// Stand-in for the Google Mobile Ads full-screen ads (GoogleMobileAds.Api), with only the calls
// AdsManager makes: an ad loads at once; showing it prints a line to UnityEngine.Engine.Out and
// closes it at once (a rewarded ad reports its reward as it closes); a shown ad must be loaded
// again, and showing one that isn't loaded does nothing.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// What both kinds of full-screen ad share: loading, showing by printing a line, and closing.
    /// </summary>
    public abstract class FullScreenAd
    {
        private bool loaded;

        public event EventHandler<EventArgs> OnAdClosed;

        protected abstract string Kind { get; }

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
            Engine.Out.WriteLine("ad: " + Kind + " shown");
            Watched();
            if (OnAdClosed != null)
                OnAdClosed(this, EventArgs.Empty);
        }

        protected virtual void Watched()
        {
        }
    }

    public class InterstitialAd : FullScreenAd
    {
        protected override string Kind { get { return "interstitial"; } }
    }

    public class RewardedAd : FullScreenAd
    {
        public event EventHandler<EventArgs> OnUserEarnedReward;

        protected override string Kind { get { return "rewarded"; } }

        /// <summary>
        /// The player watches to the end, so the reward is earned before the ad closes.
        /// </summary>
        protected override void Watched()
        {
            if (OnUserEarnedReward != null)
                OnUserEarnedReward(this, EventArgs.Empty);
        }
    }
}
