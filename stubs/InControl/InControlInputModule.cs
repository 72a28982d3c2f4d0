// Stand-in for InControl's uGUI input module: each frame moves the EventSystem's selection and submits to it.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace InControl
{
	public class InControlInputModule : MonoBehaviour
	{
		// The game reads this control itself to go back (MenuScreen), as no selectable handles cancel.
		public InputControlType cancelButton = InputControlType.Action2;
		public PlayerAction SubmitAction { get; set; }
		public PlayerAction CancelAction { get; set; }
		public PlayerTwoAxisAction MoveAction { get; set; }

		static float Edge(OneAxisInputControl c) { return c.WasPressed ? 1 : 0; }

		protected virtual void Update()
		{
			EventSystem es = GetComponent<EventSystem>();
			if (!es) return;
			InputDevice d = InputManager.ActiveDevice;
			// One step per press (no repeat while held); a sideways press wins over an up/down one.
			Vector2 dir = MoveAction != null
				? new Vector2(Edge(MoveAction.right) - Edge(MoveAction.left), Edge(MoveAction.up) - Edge(MoveAction.down))
				: new Vector2(Edge(d.DPadRight) - Edge(d.DPadLeft), Edge(d.DPadUp) - Edge(d.DPadDown));
			if (dir.x != 0) dir.y = 0;
			GameObject go = es.currentSelectedGameObject;
			Selectable sel = go ? go.GetComponent<Selectable>() : null;
			if (sel && sel.IsActive() && (dir.x != 0 || dir.y != 0)) {
				Selectable next = sel.FindSelectable(dir);
				if (next && next.IsActive()) {
					es.SetSelectedGameObject(next.gameObject);
					sel = next;
				}
			}
			if ((SubmitAction != null ? SubmitAction : (OneAxisInputControl)d.Action1).WasPressed && sel && sel.IsActive() && sel.IsInteractable())
				sel.OnSubmit();
		}
	}
}
