/*
 * Three static indexer objects, Boolean, Float and String, read and write PlayerPrefs under the
 * caller's key, and each setter calls PlayerPrefs.Save at once, so every change is written to disk
 * before the setter returns.
 */
using UnityEngine;

/// <summary>
/// Typed user settings kept in PlayerPrefs; a bool is stored as the int 1 or 0.
/// </summary>
public static class UserPrefs
{
	public class BooleanTable
	{
		public bool this[string key]
		{
			// A key never set reads false, as PlayerPrefs.GetInt gives 0 for a missing key; any
			// nonzero stored int reads true.
			get { return PlayerPrefs.GetInt(key) != 0; }
			set { PlayerPrefs.SetInt(key, value ? 1 : 0); PlayerPrefs.Save(); }
		}
	}

	public class FloatTable
	{
		public float this[string key]
		{
			// A missing key reads 0, so use HasKey to tell a stored zero from no value.
			get { return PlayerPrefs.GetFloat(key); }
			set { PlayerPrefs.SetFloat(key, value); PlayerPrefs.Save(); }
		}
	}

	public class StringTable
	{
		public string this[string key]
		{
			get { return PlayerPrefs.GetString(key); }
			set { PlayerPrefs.SetString(key, value); PlayerPrefs.Save(); }
		}
	}

	public static readonly BooleanTable Boolean = new BooleanTable();
	public static readonly FloatTable Float = new FloatTable();
	public static readonly StringTable String = new StringTable();

	public static bool HasKey(string key)
	{
		return PlayerPrefs.HasKey(key);
	}
}
