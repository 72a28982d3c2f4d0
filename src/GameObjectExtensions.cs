using UnityEngine;

public static class GameObjectExtensions
{
	/// <summary>
	/// Returns the T already on the object, or adds one.
	/// </summary>
	public static T GetOrAddComponent<T>(this GameObject go) where T : Component
	{
		T component = go.GetComponent<T>();
		return component != null ? component : go.AddComponent<T>();
	}

	/// <summary>
	/// GetComponent for an interface type, which the generic GetComponent cannot take.
	/// </summary>
	public static T GetComponentByType<T>(this Component component) where T : class
	{
		return component.GetComponent(typeof(T)) as T;
	}
}
