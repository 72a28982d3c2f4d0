/*
 * A canvas-group panel that switches its input, raycasts, alpha and enabled flag together.
 * OnDisable remembers the selected child so OnEnable can reselect it, falling back to
 * DefaultSelection.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class MenuTab : MonoBehaviour {

	public Selectable DefaultSelection;
	
	protected CanvasGroup m_CanvasGroup;

	protected GameObject m_LastSelected;


	public bool Interactable {
		get { return gameObject.activeSelf && m_CanvasGroup.interactable; }
		set {
			// An inactive object is only activated here, and its CanvasGroup settings stay as they
			// were.
			if(value && !gameObject.activeSelf) {
				gameObject.SetActive(true);
			} else {
				m_CanvasGroup.interactable = value;
				m_CanvasGroup.blocksRaycasts = value;
				m_CanvasGroup.alpha = value ? 1 : 0;
				enabled = value;
			}
		}
	}

	protected virtual void Awake() {
		m_CanvasGroup = GetComponent<CanvasGroup>();
	}

	protected virtual void OnEnable() {
		if(null != m_LastSelected) {
			EventSystem.current.SetSelectedGameObject(m_LastSelected);
		} else if(null != DefaultSelection && (EventSystem.current.currentSelectedGameObject != DefaultSelection.gameObject)) {
			DefaultSelection.Select();
		}
	}

	protected virtual void OnDisable() {
		EventSystem current = EventSystem.current;
		if(current) {
			GameObject go = current.currentSelectedGameObject;
			// Only a selection inside this panel is remembered.
			if(go && go.transform.IsChildOf(transform)) {
				m_LastSelected = go;
			}
		}
	}
}
