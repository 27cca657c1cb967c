// Stand-in for the StartApp ad SDK, an ad service that is not rebuilt: an interstitial shows only
// once one is loaded; a line is printed per call.
using UnityEngine;

namespace StartApp
{
    public static class StartAppWrapper
    {
        public enum BannerType { AUTOMATIC }
        public enum BannerPosition { BOTTOM }

        internal static bool loaded;

        public static void init() => Debug.Log("[StartApp] init");

        public static void loadAd()
        {
            loaded = true;
            Debug.Log("[StartApp] loadAd");
        }

        public static void showAd()
        {
            Debug.Log(loaded ? "[StartApp] showAd" : "[StartApp] showAd: no ad loaded");
            loaded = false;
        }

        public static void addBanner(BannerType type, BannerPosition position) => Debug.Log("[StartApp] addBanner " + type + " " + position);
    }
}
