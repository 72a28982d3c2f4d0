// Stand-in for Unity's uGUI EventSystem (UnityEngine.EventSystems): holds the selected object; InControlInputModule beside it moves and submits.
namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		static EventSystem s_Current;
		GameObject m_Selected;

		// The last enabled one, as in Unity.
		public static EventSystem current {
			get {
				if (!s_Current) s_Current = (EventSystem)FindObjectOfType(typeof(EventSystem));
				return s_Current;
			}
		}

		public GameObject currentSelectedGameObject { get { return m_Selected ? m_Selected : null; } }

		public void SetSelectedGameObject(GameObject selected) { m_Selected = selected; }

		protected virtual void OnEnable() { s_Current = this; }
		protected virtual void OnDisable() { if (s_Current == this) s_Current = null; }
	}
}
