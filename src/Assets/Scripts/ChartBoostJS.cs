/*
 * Wraps the ChartBoostAndroid calls for interstitial and more-apps ads. Init starts the session
 * and caches both kinds of ad. The Show methods display an ad only once
 * ChartBoostAndroidEventListener reports it cached. Start is empty, so Init runs only when it is
 * started as a coroutine from elsewhere.
 */
using System;
using System.Collections;
using UnityEngine;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[Serializable]
public class ChartBoostJS : MonoBehaviour
{
    private string AppID = "YOUR_CHARTBOOST_APP_ID";
    private string AppSig = "YOUR_CHARTBOOST_APP_SIGNATURE";
    public void Start()
    {
    }
    public void Update()
    {
    }
    public IEnumerator Init()
    {
        ChartBoostAndroid.init(AppID, AppSig);
        ChartBoostAndroid.onStart();
        // Each request waits one second before the next is sent.
        yield return new WaitForSeconds(1);
        ChartBoostAndroid.cacheMoreApps();
        yield return new WaitForSeconds(1);
        ChartBoostAndroid.cacheInterstitial("default");
        yield return new WaitForSeconds(1);
    }
    public void CacheInterstitial()
    {
        ChartBoostAndroid.cacheInterstitial("default");
    }
    public void ShowInterstitial()
    {
        // If the ad isn't cached yet, nothing is shown and the call just returns.
        if (ChartBoostAndroidEventListener.interstitialCached)
            ChartBoostAndroid.showInterstitial("default");
    }
    public void ShowMoreApps()
    {
        if (ChartBoostAndroidEventListener.moreAppsCached)
            ChartBoostAndroid.showMoreApps();
    }
    public void RecordEvent(string @event)
    {
    }
    public void Main()
    {
    }
}
