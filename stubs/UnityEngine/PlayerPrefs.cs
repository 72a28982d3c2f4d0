// Stand-in for the Unity engine (UnityEngine): PlayerPrefs kept in a JSON file in persistentDataPath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Each value is kept as a type letter and a colon before its invariant-culture text, in a JSON
	/// file under the persistent data path that is read again whenever that path changes.
	/// </summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string loadedFrom;

		static string File { get { return Path.Combine(EngineHost.PersistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null || loadedFrom != File)
				{
					loadedFrom = File;
					values = System.IO.File.Exists(loadedFrom) ? JsonSerializer.Deserialize<Dictionary<string, string>>(System.IO.File.ReadAllText(loadedFrom)) : new Dictionary<string, string>();
				}
				return values;
			}
		}

		internal static void Forget() { values = null; }
		internal static void SaveIfLoaded() { if (values != null) Save(); }

		static string Get(string key, char kind)
		{
			string v;
			return Values.TryGetValue(key, out v) && v.Length > 1 && v[0] == kind ? v.Substring(2) : null;
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static int GetInt(string key) { string v = Get(key, 'i'); return v == null ? 0 : int.Parse(v, CultureInfo.InvariantCulture); }
		public static float GetFloat(string key) { string v = Get(key, 'f'); return v == null ? 0 : float.Parse(v, CultureInfo.InvariantCulture); }
		public static string GetString(string key) { return Get(key, 's') ?? ""; }
		public static void SetInt(string key, int value) { Values[key] = "i:" + value.ToString(CultureInfo.InvariantCulture); }
		public static void SetFloat(string key, float value) { Values[key] = "f:" + value.ToString("R", CultureInfo.InvariantCulture); }
		public static void SetString(string key, string value) { Values[key] = "s:" + value; }

		public static void Save()
		{
			Directory.CreateDirectory(EngineHost.PersistentDataPath);
			System.IO.File.WriteAllText(File, JsonSerializer.Serialize(Values, new JsonSerializerOptions { WriteIndented = true }));
		}
	}
}
