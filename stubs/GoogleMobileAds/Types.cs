// Stand-in for types of the Google Mobile Ads plug-in that the files in src/GoogleMobileAds name and
// that nothing calls: bare declarations. AdRequest is also what the ad stand-in (Ads.cs) loads with.
using System;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
    }

    public class CustomNativeEventArgs : EventArgs
    {
    }
}
