using UnityEngine;

/// <summary>
/// One ad network; videoCompleted is called with networkIndex when a rewarded video was watched.
/// </summary>
public abstract class AdvertisingNetwork : MonoBehaviour
{
	public OnMoneyPurchased videoCompleted;
	public int networkIndex;

	public abstract void initialize();
	public abstract bool available();

	public abstract void cacheInterstitial();
	public abstract bool hasInterstitial();
	public abstract void showInterstitial();

	public abstract void cacheVideo();
	public abstract bool hasVideo();
	public abstract void showVideo();
}
