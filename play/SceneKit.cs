using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

// Small helpers the scene builders share: objects with components, inspector fields, blank sprites.
public static class SceneKit
{
	static readonly MethodInfo addGeneric = typeof(GameObject).GetMethods().First(m => m.Name == "AddComponent" && m.IsGenericMethodDefinition && m.GetParameters().Length == 0);
	static readonly MethodInfo getGeneric = typeof(GameObject).GetMethods().First(m => m.Name == "GetComponent" && m.IsGenericMethodDefinition && m.GetParameters().Length == 0);
	const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	// A GameObject with name, parent, local position, tag, layer and components added in order.
	public static GameObject Make(string name, Transform parent, Vector3 pos, string tag, int layer, params Type[] components)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent;
		go.transform.localPosition = pos;
		if (!string.IsNullOrEmpty(tag)) go.tag = tag;
		go.layer = layer;
		foreach (Type t in components) Add(go, t);
		return go;
	}

	public static GameObject Make(string name, params Type[] components)
	{
		return Make(name, null, Vector3.zero, null, 0, components);
	}

	public static GameObject Child(GameObject parent, string name, params Type[] components)
	{
		return Make(name, parent.transform, Vector3.zero, null, parent.layer, components);
	}

	// Adds a component by type, or returns the one already there (RequireComponent may have added it).
	public static Component Add(GameObject go, Type t)
	{
		Component c = (Component)getGeneric.MakeGenericMethod(t).Invoke(go, null);
		if (c != null) return c;
		return (Component)addGeneric.MakeGenericMethod(t).Invoke(go, null);
	}

	public static T Get<T>(GameObject go) where T : Component
	{
		return (T)Add(go, typeof(T));
	}

	// Sets inspector fields (public or private) or properties by name: Set(obj, "a", 1, "b", x).
	public static T Set<T>(T target, params object[] pairs)
	{
		for (int i = 0; i + 1 < pairs.Length; i += 2)
		{
			string name = (string)pairs[i];
			object value = pairs[i + 1];
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, All | BindingFlags.DeclaredOnly);
				if (f != null) { f.SetValue(target, Convert(value, f.FieldType)); goto next; }
				PropertyInfo p = t.GetProperty(name, All | BindingFlags.DeclaredOnly);
				if (p != null && p.CanWrite) { p.SetValue(target, Convert(value, p.PropertyType)); goto next; }
			}
			throw new MissingMemberException(target.GetType().Name, name);
			next:;
		}
		return target;
	}

	// Reads a field (public or private) by name.
	public static object Field(object target, string name)
	{
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(name, All | BindingFlags.DeclaredOnly);
			if (f != null) return f.GetValue(target);
		}
		throw new MissingMemberException(target.GetType().Name, name);
	}

	// Object[] of one element type becomes T[] where the field wants it.
	static object Convert(object value, Type to)
	{
		Array a = value as Array;
		if (a != null && to.IsArray && !to.IsInstanceOfType(value))
		{
			Array r = Array.CreateInstance(to.GetElementType(), a.Length);
			for (int i = 0; i < a.Length; i++) r.SetValue(a.GetValue(i), i);
			return r;
		}
		return value;
	}

	// A blank Orthello animating sprite on a child object.
	public static OTAnimatingSprite AnimSprite(GameObject parent, string name = "Sprite")
	{
		return Child(parent, name).AddComponent<OTAnimatingSprite>();
	}

	// A plain data object (a [Serializable] inspector class) with fields set by name.
	// Unset strings and arrays start empty, as Unity's serializer leaves them.
	public static T New<T>(params object[] pairs)
	{
		T o = (T)Activator.CreateInstance(typeof(T), true);
		foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			if (f.GetValue(o) != null) continue;
			if (f.FieldType == typeof(string)) f.SetValue(o, "");
			else if (f.FieldType.IsArray) f.SetValue(o, Array.CreateInstance(f.FieldType.GetElementType(), 0));
		}
		return Set(o, pairs);
	}
}
