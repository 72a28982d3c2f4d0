using UnityEngine;
using System;

/// <summary>
/// One catalogue entry. A negative cost is paid with real money through the store, 0 is free and a
/// positive cost is paid in orbs.
/// </summary>
[Serializable]
public class PurchasableItem
{
	public string id;
	public int cost;
	public string dialogName;
	public string prerequisite;	//!< id that must be stored before this one is offered
	public string supersededBy;	//!< id that includes this one
	public string obsoletedBy;	//!< id that makes this one pointless
	public string group;		//!< at most one purchase of a group is active
	public bool canSwitch;
	public bool removesAds;
	public string[] platforms;	//!< RuntimePlatform names the item is sold on; empty means all

	public bool IsPlatformAllowed(RuntimePlatform platform)
	{
		return platforms == null || platforms.Length == 0 || Array.IndexOf(platforms, platform.ToString()) >= 0;
	}
}
