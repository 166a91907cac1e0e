// Stand-in for the ad network: a requested interstitial or rewarded video is filled (none with ADS_NO_FILL=1), shown at once and closed; a video is watched to its end. It prints what it is asked.
using System;

namespace StandIn.Ads
{
    public enum AdFormat { Interstitial, RewardedVideo }

    public static class AdNetwork
    {
        static readonly bool[] msFilled = new bool[2];

        static bool NoFill { get { return Environment.GetEnvironmentVariable("ADS_NO_FILL") == "1"; } }

        /// <summary>Loads an ad of the format unless one is waiting already.</summary>
        public static void Request(AdFormat format, string placement)
        {
            if (msFilled[(int)format])
                return;
            msFilled[(int)format] = !NoFill;
            Console.WriteLine("[ads] " + format + " requested for " + placement + (NoFill ? ": no fill" : ": loaded"));
        }

        public static bool IsReady(AdFormat format)
        {
            return msFilled[(int)format];
        }

        /// <summary>
        /// Shows the loaded ad and uses it up. finished gets true when the ad has closed (a video: after it was
        /// watched to its end). Without a loaded ad nothing is shown and false is returned.
        /// </summary>
        public static bool Show(AdFormat format, string placement, Action<bool> finished)
        {
            if (!msFilled[(int)format])
            {
                Console.WriteLine("[ads] " + format + " for " + placement + ": none loaded");
                return false;
            }
            msFilled[(int)format] = false;
            Console.WriteLine("[ads] " + format + " shown for " + placement);
            Console.WriteLine("[ads] " + format + (format == AdFormat.RewardedVideo ? " completed" : " closed"));
            finished(true);
            return true;
        }
    }
}
