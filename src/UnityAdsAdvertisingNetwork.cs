/*
 * Adapts Unity Ads to the AdvertisingNetwork interface for rewarded video only, while the
 * interstitial methods do nothing and report no ad. initialize starts the SDK with appId when the
 * platform supports it, and available follows the SDK's initialized state. showVideo plays the
 * default placement and reports this network's index through videoCompleted only when the result
 * is Finished.
 */
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Represents the UnityAds ad network.
/// </summary>
public class UnityAdsAdvertisingNetwork : AdvertisingNetwork
{
    public string appId;

    public override void initialize()
    {
        if (Advertisement.isSupported)
        {
            Advertisement.allowPrecache = true;
            // The second argument turns test mode off.
            Advertisement.Initialize(appId, false);
        }
        else
        {
            Debug.Log("Unity Ads Platform not supported");
        }
    }

    public override bool available()
    {
        return Advertisement.isInitialized;
    }

    public override void cacheInterstitial()
    {

    }

    public override bool hasInterstitial()
    {
        return false;
    }

    public override void showInterstitial()
    {
    }

    // Rewarded Videos.
    public override void cacheVideo()
    {

    }

    public override bool hasVideo()
    {
        // null selects the default zone, the same one showVideo plays.
        return Advertisement.isReady(null);
    }
    
    public override void showVideo()
    {
        Debug.Log("Showing unity video");
        ShowOptions options = new ShowOptions();
        options.pause = true;
        options.resultCallback = adsResult;
        Advertisement.Show(null,options);
    }


    protected void adsResult(ShowResult result)
    {
		Debug.Log(result.ToString());	
        // Skipped or failed views grant nothing, and the null check covers the case where nobody
        // has subscribed.
        if (result == ShowResult.Finished && this.videoCompleted != null)
        {
            this.videoCompleted(this.networkIndex);
        }

    }
    //Rewarded video end
}
