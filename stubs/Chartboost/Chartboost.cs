// Stand-in for the Chartboost SDK: caching an interstitial or rewarded video at a location makes it
// ready, showing it uses it up, and a shown rewarded video reports itself watched through
// didCompleteRewardedVideo.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK
{
	public sealed class CBLocation
	{
		public static readonly CBLocation LevelComplete = new CBLocation("Level Complete");
		public static readonly CBLocation IAPStore = new CBLocation("IAP Store");

		readonly string name;

		CBLocation(string name) { this.name = name; }

		public override string ToString() { return name; }
	}

	public static class Chartboost
	{
		/// <summary>The reward a watched video reports, as set up for the app on the ad network.</summary>
		const int videoReward = 1;

		internal static HashSet<CBLocation> interstitials = new HashSet<CBLocation>();
		internal static HashSet<CBLocation> rewardedVideos = new HashSet<CBLocation>();

		public static event Action<CBLocation, int> didCompleteRewardedVideo;

		public static void cacheInterstitial(CBLocation location) { interstitials.Add(location); }

		public static bool hasInterstitial(CBLocation location) { return interstitials.Contains(location); }

		public static void showInterstitial(CBLocation location)
		{
			if (interstitials.Remove(location))
			{
				Debug.Log("Chartboost interstitial shown at " + location);
			}
		}

		public static void cacheRewardedVideo(CBLocation location) { rewardedVideos.Add(location); }

		public static bool hasRewardedVideo(CBLocation location) { return rewardedVideos.Contains(location); }

		public static void showRewardedVideo(CBLocation location)
		{
			if (rewardedVideos.Remove(location))
			{
				Debug.Log("Chartboost rewarded video shown at " + location);
				didCompleteRewardedVideo?.Invoke(location, videoReward);
			}
		}

		internal static void reset()
		{
			interstitials.Clear();
			rewardedVideos.Clear();
			didCompleteRewardedVideo = null;
		}
	}
}
