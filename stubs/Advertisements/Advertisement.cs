// Stand-in for Unity Ads: once initialized an ad is always ready (the SDK precaches); showing one
// plays it to the end and reports ShowResult.Finished through ShowOptions.resultCallback.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Finished
	}

	public class ShowOptions
	{
		public bool pause;
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		public static bool allowPrecache;

		public static bool isSupported { get { return true; } }

		public static bool isInitialized { get; private set; }

		public static void Initialize(string appId, bool testMode) { isInitialized = true; }

		public static bool isReady(string zoneId) { return isInitialized; }

		public static void Show(string zoneId, ShowOptions options)
		{
			if (!isReady(zoneId))
			{
				return;
			}
			Debug.Log("Unity Ads video shown");
			if (options.resultCallback != null)
			{
				options.resultCallback(ShowResult.Finished);
			}
		}

		internal static void reset()
		{
			isInitialized = false;
			allowPrecache = false;
		}
	}
}
