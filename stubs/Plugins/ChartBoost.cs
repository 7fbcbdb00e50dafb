// Stand-in for the ChartBoost ad service's Android plug-in: no ad is fetched or shown. It records the
// init, marks an interstitial or the more-apps page cached when asked to cache it (as the service's
// callback would) and logs a show, which uses up what was cached.
using UnityEngine;

public static class ChartBoostAndroid
{
    public static void init(string id, string signature) { Debug.Log("ChartBoost init " + id); }
    public static void onStart() { }
    public static void cacheMoreApps() { ChartBoostAndroidEventListener.moreAppsCached = true; }
    public static void cacheInterstitial(string location) { ChartBoostAndroidEventListener.interstitialCached = true; }
    public static void showInterstitial(string location)
    {
        Debug.Log("ChartBoost interstitial shown at " + location);
        ChartBoostAndroidEventListener.interstitialCached = false;
    }
    public static void showMoreApps()
    {
        Debug.Log("ChartBoost more apps shown");
        ChartBoostAndroidEventListener.moreAppsCached = false;
    }
}

public static class ChartBoostAndroidEventListener
{
    public static bool interstitialCached;
    public static bool moreAppsCached;
}

// The iOS listener: never cached here, where there is no iOS device.
public static class ChartBoostEventListener
{
    public static bool moreAppsCached;
}
