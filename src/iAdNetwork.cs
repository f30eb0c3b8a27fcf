/*
 * Adapts iAd, through Prime31's AdBinding, to the AdvertisingNetwork interface for interstitials
 * only: cacheInterstitial loads one, hasInterstitial asks whether it has loaded, and
 * showInterstitial displays it. The rewarded-video methods do nothing and hasVideo is false, so
 * this network never raises videoCompleted. OnEnable and OnDisable add and remove AdManager event
 * handlers that only log, keeping the subscriptions tied to the component's enabled state.
 */
using UnityEngine;

/// <summary>
/// Represents the iAd ad network.
/// </summary>
public class iAdNetwork : AdvertisingNetwork
{
    /// <summary>
    /// Nothing to set up, because the binding is used directly, and available reports true in every
    /// state.
    /// </summary>
    public override void initialize()
    {
    }

    protected void onVideoWatched()
    {
    }

    public override bool available()
    {
        return true;
    }

    // Interstitials
    public override void cacheInterstitial()
    {
        Prime31.AdBinding.loadInterstitial();
    }

    public override bool hasInterstitial()
    {
        // Reflects only whether a load has finished, so cacheInterstitial must be called and
        // complete first.
        return Prime31.AdBinding.isInterstitalLoaded();
    }

    public override void showInterstitial()
    {
        Debug.Log("iAd interstital");
        Prime31.AdBinding.showInterstitial();
    }

    // Rewarded Videos
    public override void cacheVideo()
    {

    }

    public override bool hasVideo()
    {
        return false;
    }

    public override void showVideo()
    {
    
    }

    /// <summary>
    /// Subscribing here and removing in OnDisable means a disabled or destroyed component leaves no
    /// handlers on AdManager's static events.
    /// </summary>
    void OnEnable()
    {
        // Listen to all events for illustration purposes
        Prime31.AdManager.bannerViewDidChangeEvent += bannerViewDidChangeEvent;
        Prime31.AdManager.interstitialAdLoadedEvent += interstitialAdLoadedEvent;
        Prime31.AdManager.interstitalAdFailedEvent +=  interstitalAdFailedEvent;
        Prime31.AdManager.interstitialDidUnloadEvent +=  interstitialDidUnloadEvent;
        Prime31.AdManager.moviePlaybackCompletedEvent += moviePlaybackCompletedEvent;
    }
    
    /// <summary>
    /// Must remove exactly the handlers added in OnEnable, or repeated enable cycles would stack
    /// duplicate handlers.
    /// </summary>
    void OnDisable()
    {
        // Remove all event handlers
        Prime31.AdManager.bannerViewDidChangeEvent -= bannerViewDidChangeEvent;
        Prime31.AdManager.interstitialAdLoadedEvent -= interstitialAdLoadedEvent;
        Prime31.AdManager.interstitalAdFailedEvent -= interstitalAdFailedEvent;
        Prime31.AdManager.interstitialDidUnloadEvent -= interstitialDidUnloadEvent;
        Prime31.AdManager.moviePlaybackCompletedEvent -= moviePlaybackCompletedEvent;
    }

    
    void bannerViewDidChangeEvent( bool isShowing )
    {
        Debug.Log("bannerViewDidChangeEvent");	
    }
    
    
    void interstitialAdLoadedEvent()
    {
        Debug.Log("interstitialAdLoadedEvent");	
    }
    
    
    void interstitalAdFailedEvent( string error )
    {
        Debug.Log("interstitalAdFailedEvent: " + error);
    }
    
    
    void interstitialDidUnloadEvent()
    {
        Debug.Log("interstitialDidUnloadEvent");	
    }
    
    
    /// <summary>
    /// Only logs; it does not call videoCompleted, so movie playback grants no reward.
    /// </summary>
    void moviePlaybackCompletedEvent()
    {
        Debug.Log("moviePlaybackCompletedEvent");
    }

}
