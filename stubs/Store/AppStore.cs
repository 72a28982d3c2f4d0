// Stand-in for the app store's billing: no store is reachable, so it lists no products and every purchase or restore fails (unpaid).
using System;
using System.Collections.Generic;

// Only a test's own call changes the answer: it may list products, set Pays and fill Owned (what a
// restore gives back).
// Nothing in the game or the start sets them. Each answer comes back at once through the callback.
public static class AppStore
{
	public static readonly Dictionary<string, PurchasableRealMoneyItem> Products = new Dictionary<string, PurchasableRealMoneyItem>();
	public static bool Pays;
	public static readonly List<string> Owned = new List<string>();

	public static void ResetAnswers()
	{
		Products.Clear();
		Pays = false;
		Owned.Clear();
	}

	public static void RequestProducts(IEnumerable<string> ids, Action<Dictionary<string, PurchasableRealMoneyItem>> answer)
	{
		var listed = new Dictionary<string, PurchasableRealMoneyItem>();
		foreach (string id in ids)
			if (Products.ContainsKey(id)) listed[id] = Products[id];
		answer(listed);
	}

	public static void Purchase(string id, Action<bool> answer)
	{
		bool paid = Pays && Products.ContainsKey(id);
		answer(paid);
	}

	public static void Restore(Action<bool, List<string>> answer)
	{
		answer(Pays, Pays ? new List<string>(Owned) : new List<string>());
	}
}
