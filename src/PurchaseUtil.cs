using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Spends orbs on catalogue items, fronts the real-money store and starts levels through the
/// purchase gate of their LevelDetails. Every purchase made here is saved at once.
/// </summary>
public static class PurchaseUtil
{
	public static event Action<string> RealMoneyItemPurchased;
	public static event Action RealMoneyItemsRestored;
	public static event Action RealMoneyItemsUpdated;

	/// <summary>
	/// When set, refusals and store failures are shown in a dialog; the shop menus set it while open.
	/// </summary>
	public static bool showErrors;

	/// <summary>
	/// True while a real-money purchase or restore waits for the store's answer.
	/// </summary>
	public static bool InProgress { get; private set; }

	static Dictionary<string, PurchasableRealMoneyItem> products = new Dictionary<string, PurchasableRealMoneyItem>();

	#region Orbs
	/// <summary>
	/// Pays for an orb item. On success the orbs are taken, the id is stored if store is set, then
	/// onSuccess runs and progress is saved. onDone runs whether or not the purchase went through.
	/// </summary>
	public static void MakePurchase(string id, Action onSuccess, bool store, Action onDone)
	{
		PurchasableItem item = PurchasableData.instance[id];
		GameProgress progress = GameProgress.instance;
		if (item == null || item.cost < 0 || !IsOffered(item))
		{
			ShowError("Unavailable", "This item cannot be bought now.");
		}
		else if (progress.orbsCollected < item.cost)
		{
			ShowError("Not Enough Orbs", string.Format("{0} costs {1} orbs. You have {2}.", item.dialogName, item.cost, progress.orbsCollected));
		}
		else
		{
			progress.orbsCollected -= item.cost;
			if (store)
				progress.AddPurchase(id, true);
			if (onSuccess != null)
				onSuccess();
			progress.Save();
		}
		if (onDone != null)
			onDone();
	}

	/// <summary>
	/// Not already stored, prerequisite stored, not superseded or made obsolete, and sold here.
	/// </summary>
	static bool IsOffered(PurchasableItem item)
	{
		GameProgress progress = GameProgress.instance;
		return !progress.IsPurchaseStored(item.id)
			&& (string.IsNullOrEmpty(item.prerequisite) || progress.IsPurchaseStored(item.prerequisite))
			&& (string.IsNullOrEmpty(item.supersededBy) || !progress.IsPurchaseOrSuperStored(item.supersededBy))
			&& !progress.IsPurchaseObsolete(item.id)
			&& item.IsPlatformAllowed(Application.platform);
	}

	/// <summary>
	/// Asks before unlocking tome pages for cost orbs. Owning the whole tome unlocks them for free;
	/// with too few orbs onFail runs and the whole tome is offered if the store lists it.
	/// </summary>
	public static void MakeTomePurchase(string name, int cost, Action onSuccess, string wholeTomePurchaseId, Action onFail)
	{
		if (GameProgress.instance.IsPurchaseStored(wholeTomePurchaseId))
		{
			onSuccess();
			GameProgress.instance.Save();
			return;
		}
		int orbs = GameProgress.instance.orbsCollected;
		if (orbs < cost)
		{
			DialogAction wholeTome = null;
			if (products.ContainsKey(wholeTomePurchaseId))
				wholeTome = new DialogAction(products[wholeTomePurchaseId].Title + " " + products[wholeTomePurchaseId].FormattedPrice, () => PurchaseRealMoneyItem(wholeTomePurchaseId));
			UserDialog.ShowDialog(name, string.Format("Unlocking costs {0} orbs. You have {1}.", cost, orbs), "Cancel", wholeTome);
			if (onFail != null)
				onFail();
			return;
		}
		UserDialog.ShowDialog(name, string.Format("Unlock for {0} orbs?", cost), "Cancel", new DialogAction("Unlock", () => {
			if (GameProgress.instance.orbsCollected >= cost)
			{
				GameProgress.instance.orbsCollected -= cost;
				onSuccess();
				GameProgress.instance.Save();
			}
		}));
	}

	/// <summary>
	/// Switches a stored purchase on or off; switching on turns off the rest of its group.
	/// </summary>
	public static void TogglePurchase(string id)
	{
		GameProgress.instance.SetPurchaseActive(id, !GameProgress.instance.IsPurchaseActive(id));
		GameProgress.instance.Save();
	}
	#endregion

	#region Real money
	/// <summary>
	/// Asks the store for the catalogue's real-money products, then raises RealMoneyItemsUpdated.
	/// </summary>
	public static void RequestRealMoneyItems()
	{
		AskStore(true);
	}

	/// <summary>
	/// Refreshes the prices before a shop builds its rows; the rows read them, so nothing is raised.
	/// </summary>
	public static void UpdateDynamicPrices()
	{
		AskStore(false);
	}

	static void AskStore(bool raise)
	{
		List<string> ids = new List<string>();
		foreach (PurchasableItem item in PurchasableData.instance.items)
			if (item.cost < 0)
				ids.Add(item.id);
		AppStore.RequestProducts(ids, listed => {
			products = listed;
			if (raise && RealMoneyItemsUpdated != null)
				RealMoneyItemsUpdated();
		});
	}

	/// <summary>
	/// Throws KeyNotFoundException when the store does not list the id.
	/// </summary>
	public static PurchasableRealMoneyItem GetRealMoneyProduct(string id)
	{
		return products[id];
	}

	/// <summary>
	/// RealMoneyItemPurchased is raised only once the store reports the item paid; its handlers
	/// grant the item and the result is saved.
	/// </summary>
	public static void PurchaseRealMoneyItem(string id)
	{
		InProgress = true;
		AppStore.Purchase(id, paid => {
			InProgress = false;
			if (paid)
			{
				if (RealMoneyItemPurchased != null)
					RealMoneyItemPurchased(id);
				GameProgress.instance.Save();
			}
			else
			{
				ShowError("Purchase Failed", "The store did not complete the purchase.");
			}
		});
	}

	/// <summary>
	/// Raises RealMoneyItemPurchased for each item the store gives back, then RealMoneyItemsRestored
	/// whether or not the restore worked.
	/// </summary>
	public static void RestoreRealMoneyItems()
	{
		InProgress = true;
		AppStore.Restore((restored, ids) => {
			InProgress = false;
			if (restored)
			{
				foreach (string id in ids)
					if (RealMoneyItemPurchased != null)
						RealMoneyItemPurchased(id);
				GameProgress.instance.Save();
			}
			else
			{
				ShowError("Restore Failed", "The store could not restore your purchases.");
			}
			if (RealMoneyItemsRestored != null)
				RealMoneyItemsRestored();
		});
	}
	#endregion

	#region Levels
	/// <summary>
	/// True when the level needs no purchase or its purchase, or one superseding it, is stored.
	/// </summary>
	public static bool CheckLevelAccessPurchase(string levelName)
	{
		string purchase = LevelManager.LookupLevel(levelName).purchase;
		return string.IsNullOrEmpty(purchase) || GameProgress.instance.IsPurchaseOrSuperStored(purchase);
	}

	/// <summary>
	/// Loads the level if its purchase is owned; otherwise shows the gate, which sells an orb
	/// purchase on the spot and sends real-money ones to the Crow Mart.
	/// </summary>
	public static void LoadGateOrLevel(string levelName)
	{
		if (CheckLevelAccessPurchase(levelName))
		{
			LevelManager.LoadLevel(LevelManager.IndexOf(levelName));
			return;
		}
		LevelDetails level = LevelManager.LookupLevel(levelName);
		PurchasableItem item = PurchasableData.instance[level.purchase];
		int orbs = GameProgress.instance.orbsCollected;
		string message = string.Format("{0} needs {1}.", level.FriendlyNameOrName, item.dialogName);
		if (item.cost < 0)
			UserDialog.ShowDialog("Locked", message + " Get it in the Crow Mart.", "Ok");
		else if (orbs < item.cost)
			UserDialog.ShowDialog("Locked", message + string.Format(" It costs {0} orbs. You have {1}.", item.cost, orbs), "Ok");
		else
			UserDialog.ShowDialog("Locked", message + string.Format(" Unlock it for {0} orbs?", item.cost), "Cancel", new DialogAction("Unlock", () => {
				MakePurchase(item.id, () => LevelManager.LoadLevel(LevelManager.IndexOf(levelName)), true, null);
			}));
	}

	/// <summary>
	/// Goes on to the level after the loaded one, through its gate; after the last level, back to
	/// the menu.
	/// </summary>
	public static void LoadNextGateOrLevel()
	{
		int next = LevelManager.IndexOf(Application.loadedLevelName) + 1;
		if (next < LevelMetadatas.Instance.levels.Length)
		{
			LoadGateOrLevel(LevelMetadatas.Instance.levels[next].name);
		}
		else
		{
			Screen.orientation = ScreenRotationManager.preferredLandscape;
			LoadingScene.Load();
		}
	}
	#endregion

	static void ShowError(string title, string message)
	{
		Debug.Log(title + ": " + message);
		if (showErrors)
			UserDialog.ShowDialog(title, message, "Ok");
	}
}
