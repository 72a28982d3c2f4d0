/*
 * Declares the operations each platform-specific ads backend must provide: setup, showing and
 * hiding ads, capability checks, and reading or choosing reward items.
 */
using UnityEngine;

namespace UnityEngine.Advertisements
{
	internal abstract class UnityAdsPlatform
	{
		public abstract void init (string gameId, bool testModeEnabled, bool debugModeEnabled, string gameObjectName);

		public abstract bool show(string zoneId, string rewardItemKey, string options);

		public abstract void hide();
		
		public abstract bool isSupported();

		public abstract string getSDKVersion ();

		public abstract bool canShowAds();

		public abstract bool canShow();

		public abstract bool hasMultipleRewardItems();
		/// <summary>
		/// Reward item keys and details come back as single strings, not as collections.
		/// </summary>
		public abstract string getRewardItemKeys();
		
		public abstract string getDefaultRewardItemKey();
		
		public abstract string getCurrentRewardItemKey();

		public abstract bool setRewardItemKey (string rewardItemKey);

		public abstract void setDefaultRewardItemAsRewardItem();
		
		public abstract string getRewardItemDetailsWithKey(string rewardItemKey);
		
		public abstract string getRewardItemDetailsKeys();

		public abstract void setNetwork(string network);
	}
}
