using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The catalogue of purchasable ids, read from Resources on first use.
/// </summary>
public class PurchasableData : ScriptableObject
{
	public const string FILE_NAME = "PurchasableData";

	static PurchasableData s_instance;

	public static PurchasableData instance
	{
		get
		{
			if (null == s_instance)
				s_instance = Resources.Load<PurchasableData>(FILE_NAME);
			return s_instance;
		}
	}

	/// <summary>
	/// Loads the catalogue for a caller that waits on it as a coroutine.
	/// </summary>
	public static IEnumerator InstanceFromDefaultPath()
	{
		Debug.Log((instance == null ? 0 : instance.items.Length) + " purchasable items.");
		yield break;
	}

	public PurchasableItem[] items;

	Dictionary<string, PurchasableItem> byId;

	Dictionary<string, PurchasableItem> ById
	{
		get
		{
			if (byId == null)
			{
				byId = new Dictionary<string, PurchasableItem>();
				foreach (PurchasableItem item in items)
					byId[item.id] = item;
			}
			return byId;
		}
	}

	/// <summary>
	/// Null for an id not in the catalogue, such as the Crowmart's free-orb rows.
	/// </summary>
	public PurchasableItem this[string id]
	{
		get
		{
			PurchasableItem item;
			return id != null && ById.TryGetValue(id, out item) ? item : null;
		}
	}

	public bool Contains(string id)
	{
		return id != null && ById.ContainsKey(id);
	}
}
