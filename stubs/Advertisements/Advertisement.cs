// Stand-in for Unity Ads (UnityEngine.Advertisements.Advertisement): ready once initialised; Show plays nothing and reports Finished.
namespace UnityEngine.Advertisements
{
	public static class Advertisement
	{
		static bool initialized;

		public static bool allowPrecache { get; set; }
		public static bool isSupported { get { return true; } }

		public static void Initialize(string appId, bool testMode) { initialized = true; }

		public static bool isReady(string zoneId) { return initialized; }

		public static void Show(string zoneId, ShowOptions options)
		{
			Debug.Log("Advertisement shown: " + zoneId);
			if (options != null && options.resultCallback != null) options.resultCallback(ShowResult.Finished);
		}
	}
}
