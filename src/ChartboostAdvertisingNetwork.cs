/*
 * Wraps the Chartboost SDK behind the AdvertisingNetwork interface, with interstitials cached,
 * checked and shown at the LevelComplete location and rewarded videos at the IAPStore location.
 * initialize must run first so that rewarded-video completions reach onVideoWatched, which reports
 * this network's index through videoCompleted.
 */
using UnityEngine;

/// <summary>
/// Represents the Chartboost ad network.
/// </summary>
public class ChartboostAdvertisingNetwork : AdvertisingNetwork
{
	public override void initialize()
	{
		Debug.Log("Initating Chartboost");
		// The handler is added again on every call, so calling initialize twice would report each
		// finished video twice.
		ChartboostSDK.Chartboost.didCompleteRewardedVideo += onVideoWatched;
	}
	
	protected void onVideoWatched(ChartboostSDK.CBLocation loc, int val)
	{
		Debug.Log("Video watched! "+val);
        this.videoCompleted(this.networkIndex);
	}
	
	public override bool available()
	{
		// Reports true whatever the SDK state; readiness of a given ad is checked through
		// hasInterstitial and hasVideo instead.
		return true;
	}
	
	// Interstitials
	public override void cacheInterstitial()
	{
		Debug.Log("Caching Chartboost");
		ChartboostSDK.Chartboost.cacheInterstitial(ChartboostSDK.CBLocation.LevelComplete);
	}
	
	public override bool hasInterstitial()
	{
		return ChartboostSDK.Chartboost.hasInterstitial(ChartboostSDK.CBLocation.LevelComplete);
	}
	
	public override void showInterstitial()
	{
		Debug.Log("Showing chartboost interstitial");
		ChartboostSDK.Chartboost.showInterstitial(ChartboostSDK.CBLocation.LevelComplete);
	}

    // Rewarded Videos
    public override void cacheVideo()
    {
	    // Cache, check and show for videos must all use IAPStore, or hasVideo would look at a
	    // different cached ad.
	    ChartboostSDK.Chartboost.cacheRewardedVideo(ChartboostSDK.CBLocation.IAPStore);
    }

    public override bool hasVideo()
    {
        return ChartboostSDK.Chartboost.hasRewardedVideo(ChartboostSDK.CBLocation.IAPStore);
    }

    public override void showVideo()
    {
        Debug.Log("Showing chartboost video");
	    ChartboostSDK.Chartboost.showRewardedVideo(ChartboostSDK.CBLocation.IAPStore);
    }
}
