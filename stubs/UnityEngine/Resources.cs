// Stand-in for the Unity engine (UnityEngine): Resources.Load from registered prefabs, JSON ScriptableObject data, text files and blank placeholders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Looks in the registered prefabs, then in a cache keyed by type and path. Otherwise it builds
	/// ScriptableObjects from a .json file, with fields set by name, and TextAssets from the first
	/// text extension found.
	/// </summary>
	public static class Resources
	{
		internal static Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static readonly string[] textExtensions = { ".txt", ".xml", ".json", ".bytes", ".csv", ".html", ".htm", ".yaml" };

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance;
			Object o;
			if (EngineHost.prefabs.TryGetValue(path, out o) && o)
			{
				if (type.IsInstanceOfType(o)) return o;
				if (o is GameObject && typeof(Component).IsAssignableFrom(type)) return ((GameObject)o).Get(type);
				if (o is Component && type == typeof(GameObject)) return ((Component)o).go;
			}
			string key = type.FullName + ":" + path;
			if (cache.TryGetValue(key, out o) && o) return o;
			o = Make(Path.Combine(EngineHost.ResourcesFolder, path), type);
			if (o != null)
			{
				o.name = Path.GetFileName(path);
				cache[key] = o;
			}
			return o;
		}

		static Object Make(string file, Type type)
		{
			if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract && type != typeof(ScriptableObject))
			{
				if (!File.Exists(file + ".json")) return null;
				Object so = (Object)Activator.CreateInstance(type, true);
				EngineHost.Fill(so, 0);
				using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file + ".json"), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
					Read(doc.RootElement, type, so);
				EngineHost.Send(so, "Awake");
				EngineHost.Send(so, "OnEnable");
				return so;
			}
			if (type == typeof(TextAsset) || type == typeof(Object))
			{
				foreach (string ext in textExtensions)
					if (File.Exists(file + ext)) return new TextAsset { content = File.ReadAllText(file + ext) };
				return null;
			}
			// These types come back as blank new objects even when no file exists for the path,
			// unlike Unity, which returns null for a missing asset.
			if (typeof(Texture).IsAssignableFrom(type) || type == typeof(Sprite) || type == typeof(AudioClip) || type == typeof(Material) || type == typeof(AnimationClip))
				return (Object)Activator.CreateInstance(type, true);
			return null;
		}

		// JSON property names are the serialized field names; enums by name or number; objects by Resources path
		static object Read(JsonElement e, Type t, object into)
		{
			if (e.ValueKind == JsonValueKind.Null) return null;
			if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
			if (t == typeof(bool)) return e.ValueKind == JsonValueKind.String ? bool.Parse(e.GetString()) : e.GetBoolean();
			if (t.IsEnum) return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString(), true) : Enum.ToObject(t, e.GetInt64());
			if (t.IsPrimitive)
				return Convert.ChangeType(e.ValueKind == JsonValueKind.String ? double.Parse(e.GetString(), CultureInfo.InvariantCulture) : e.GetDouble(), t, CultureInfo.InvariantCulture);
			if (into == null && typeof(Object).IsAssignableFrom(t)) return e.ValueKind == JsonValueKind.String ? Load(e.GetString(), t) : null;
			if (t.IsArray)
			{
				Type el = t.GetElementType();
				Array a = Array.CreateInstance(el, e.GetArrayLength());
				int i = 0;
				foreach (JsonElement x in e.EnumerateArray()) a.SetValue(Read(x, el, null), i++);
				return a;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList l = (IList)Activator.CreateInstance(t);
				foreach (JsonElement x in e.EnumerateArray()) l.Add(Read(x, t.GetGenericArguments()[0], null));
				return l;
			}
			object o = into ?? EngineHost.New(t);
			if (into == null && !t.IsValueType) EngineHost.Fill(o, 1);
			List<FieldInfo> fields = EngineHost.Fields(t);
			foreach (JsonProperty p in e.EnumerateObject())
			{
				FieldInfo f = fields.Find(x => x.Name == p.Name);
				if (f != null) f.SetValue(o, Read(p.Value, f.FieldType, null));
			}
			return o;
		}
	}
}
