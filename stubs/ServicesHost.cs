// Host side of the outside-library stand-ins: EngineHost.Reset calls Reset so each run starts with
// no listeners, no payments, no reports, nobody signed in, no ads cached and no cheat detector.
namespace UnityEngine
{
	public static class ServicesHost
	{
		public static void Reset()
		{
			CodeStage.AntiCheat.Detectors.ObscuredCheatingDetector.onDetected = null;
			StoreKitManager.reset();
			StoreKitBinding.paying = false;
			StoreKitBinding.paid.Clear();
			Prime31.GameCenterBinding.reset();
			Prime31.AdManager.reset();
			ChartboostSDK.Chartboost.reset();
			Advertisements.Advertisement.reset();
		}
	}
}
