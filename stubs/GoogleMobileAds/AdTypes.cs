// Stand-in for the Google Mobile Ads plugin's Api data classes that src's client interfaces name.
using System;

namespace GoogleMobileAds.Api
{
    /// <summary>A request for an ad.</summary>
    public class AdRequest
    {
    }

    /// <summary>The size of a banner or native express ad.</summary>
    public class AdSize
    {
    }

    /// <summary>Sent when an ad failed to load.</summary>
    public class AdFailedToLoadEventArgs : EventArgs
    {
    }

    /// <summary>Sent when a custom native template ad loaded.</summary>
    public class CustomNativeEventArgs : EventArgs
    {
    }
}
