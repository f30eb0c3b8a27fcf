// Stand-in for the Prime31 iAd plug-in: loading an interstitial makes it ready, showing it uses it
// up; AdManager raises the load and unload events.
using System;
using UnityEngine;

namespace Prime31
{
	public static class AdBinding
	{
		internal static bool interstitialLoaded;

		/// <summary>
		/// It loads at once and raises the event inside this call; the real plug-in loads
		/// asynchronously.
		/// </summary>
		public static void loadInterstitial()
		{
			interstitialLoaded = true;
			AdManager.interstitialAdLoaded();
		}

		public static bool isInterstitalLoaded() { return interstitialLoaded; }

		public static void showInterstitial()
		{
			if (!interstitialLoaded)
			{
				return;
			}
			interstitialLoaded = false;
			Debug.Log("iAd interstitial shown");
			AdManager.interstitialDidUnload();
		}
	}

	public static class AdManager
	{
		public static event Action<bool> bannerViewDidChangeEvent;
		public static event Action interstitialAdLoadedEvent;
		public static event Action<string> interstitalAdFailedEvent;
		public static event Action interstitialDidUnloadEvent;
		public static event Action moviePlaybackCompletedEvent;

		internal static void interstitialAdLoaded() { interstitialAdLoadedEvent?.Invoke(); }
		internal static void interstitialDidUnload() { interstitialDidUnloadEvent?.Invoke(); }

		internal static void reset()
		{
			bannerViewDidChangeEvent = null;
			interstitialAdLoadedEvent = null;
			interstitalAdFailedEvent = null;
			interstitialDidUnloadEvent = null;
			moviePlaybackCompletedEvent = null;
			AdBinding.interstitialLoaded = false;
		}
	}
}
