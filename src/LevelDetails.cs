using UnityEngine;
using System;

[Serializable]
public class LevelDetails {
	public string name;
	public LevelType type;
	public LevelEnvironment environment;
	public LevelHidden hidden;
	public bool skippable;
	public string hiddenItemName;
	/// <summary>
	/// Empty or null when the level needs no purchase.
	/// </summary>
	public string purchase; //!< id of purchasable that will unlock this level
	public string friendlyName;

	public LevelDetails( string newName, LevelType newType, LevelEnvironment newEnvironment, LevelHidden newHidden, string newHiddenItemName, bool newSkippable, string newPurchase, string friendlyName ) {
		name = newName;
		type = newType;
		environment = newEnvironment;
		hidden = newHidden;
		hiddenItemName = newHiddenItemName;
		skippable = newSkippable;
		purchase = newPurchase;
		this.friendlyName = friendlyName;
	}

	//! Return friend name or, if not defined, return the name.
	public string FriendlyNameOrName {
		// Falls back on name when friendlyName is null or empty.
		get { return string.IsNullOrEmpty(friendlyName) ? name : friendlyName; }
	}
}
