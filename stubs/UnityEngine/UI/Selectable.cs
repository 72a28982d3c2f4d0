// Stand-in for Unity's uGUI (UnityEngine.UI): Selectable, Navigation, Button, Toggle and ToggleGroup; the input module drives them.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[System.Serializable]
	public struct Navigation
	{
		/// <summary>
		/// Unity's Navigation.Mode also has Horizontal (1) and Vertical (2); this stub has only
		/// these three.
		/// </summary>
		public enum Mode { None = 0, Automatic = 3, Explicit = 4 }
		public Mode mode;
		public Selectable selectOnUp, selectOnDown, selectOnLeft, selectOnRight;
	}

	public class Selectable : MonoBehaviour
	{
		internal static readonly List<Selectable> all = new List<Selectable>();
		public bool interactable = true;
		public Navigation navigation = new Navigation { mode = Navigation.Mode.Automatic };

		protected virtual void OnEnable() { all.Add(this); }
		protected virtual void OnDisable() { all.Remove(this); }

		public void Select()
		{
			if (EventSystem.current) EventSystem.current.SetSelectedGameObject(gameObject);
		}

		internal bool IsActive() { return this && enabled && gameObject.activeInHierarchy; }

		// Unity's rule: a CanvasGroup above with interactable off makes it non-interactable.
		internal bool IsInteractable()
		{
			if (!interactable) return false;
			// Walks up to the root; Unity stops past a CanvasGroup with ignoreParentGroups set,
			// which this stub does not check.
			for (Transform t = transform; t != null; t = t.parent) {
				CanvasGroup g = t.GetComponent<CanvasGroup>();
				if (g && !g.interactable) return false;
			}
			return true;
		}

		// Explicit links first; otherwise the interactable selectable lying most nearly in that direction.
		internal Selectable FindSelectable(Vector2 dir)
		{
			if (navigation.mode == Navigation.Mode.Explicit)
				return dir.x < 0 ? navigation.selectOnLeft : dir.x > 0 ? navigation.selectOnRight : dir.y > 0 ? navigation.selectOnUp : navigation.selectOnDown;
			if (navigation.mode == Navigation.Mode.None) return null;
			all.RemoveAll(s => !s);
			Vector2 pos = transform.position;
			Selectable best = null;
			float bestScore = 0;
			foreach (Selectable s in all) {
				if (s == this || !s.IsActive() || !s.IsInteractable() || s.navigation.mode == Navigation.Mode.None) continue;
				// Measures from centre to centre; Unity measures from the edge of this rect facing
				// dir.
				Vector2 v = (Vector2)s.transform.position - pos;
				float dot = dir.x * v.x + dir.y * v.y;
				if (dot <= 0) continue;
				float score = dot / (v.x * v.x + v.y * v.y);
				if (score > bestScore) { bestScore = score; best = s; }
			}
			return best;
		}

		internal virtual void OnSubmit() { }
	}

	// Listeners are runtime ones: a clone (Instantiate) starts with none.
	public class Button : Selectable
	{
		readonly UnityEvent m_OnClick = new UnityEvent();
		public UnityEvent onClick { get { return m_OnClick; } }
		/// <summary>
		/// Invokes onClick even when inactive or not interactable; Unity's Button checks both
		/// first.
		/// </summary>
		internal override void OnSubmit() { onClick.Invoke(); }
	}

	public class Toggle : Selectable
	{
		readonly UnityEvent<bool> m_OnValueChanged = new UnityEvent<bool>();
		public UnityEvent<bool> onValueChanged { get { return m_OnValueChanged; } }
		[SerializeField] bool m_IsOn;
		ToggleGroup m_Group;

		public ToggleGroup group {
			get { return m_Group; }
			set {
				m_Group = value;
				if (value && m_IsOn) value.TurnOthersOff(this);
			}
		}

		// Raises onValueChanged only on a change; in a group one toggle stays on and the rest go off.
		public bool isOn {
			get { return m_IsOn; }
			set {
				if (m_Group && !value && !m_Group.Toggles().Exists(t => t != this && t.m_IsOn)) value = true;
				if (m_IsOn == value) return;
				m_IsOn = value;
				if (value && m_Group) m_Group.TurnOthersOff(this);
				onValueChanged.Invoke(value);
			}
		}

		internal override void OnSubmit() { isOn = !isOn; }
	}

	public class ToggleGroup : MonoBehaviour
	{
		internal List<Toggle> Toggles() { return Selectable.all.FindAll(s => s is Toggle && ((Toggle)s).group == this).ConvertAll(s => (Toggle)s); }
		internal void TurnOthersOff(Toggle on) { foreach (Toggle t in Toggles()) if (t != on) t.isOn = false; }
	}
}
