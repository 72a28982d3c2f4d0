// Stand-in for Unity's UnityEngine.Events: UnityEvent and UnityAction, listeners run in the order added.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T>(T arg);

	public class UnityEvent
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) { listeners.Add(call); }
		/// <summary>
		/// Removes only the first copy here; Unity removes every copy of this listener.
		/// </summary>
		public void RemoveListener(UnityAction call) { listeners.Remove(call); }
		public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
	}

	public class UnityEvent<T>
	{
		readonly List<UnityAction<T>> listeners = new List<UnityAction<T>>();
		public void AddListener(UnityAction<T> call) { listeners.Add(call); }
		public void RemoveListener(UnityAction<T> call) { listeners.Remove(call); }
		public void Invoke(T arg) { foreach (var l in listeners.ToArray()) l(arg); }
	}
}
