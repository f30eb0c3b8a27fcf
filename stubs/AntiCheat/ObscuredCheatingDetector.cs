// Stand-in for the Anti-Cheat Toolkit's ObscuredCheatingDetector: once started, each tampering an
// obscured value reports runs the callback.
using System;

namespace CodeStage.AntiCheat.Detectors
{
	public static class ObscuredCheatingDetector
	{
		internal static Action onDetected;

		public static void StartDetection(Action callback) { onDetected = callback; }

		internal static void report()
		{
			if (onDetected != null)
			{
				onDetected();
			}
		}
	}
}
