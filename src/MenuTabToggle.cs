/*
 * Mirrors a Toggle's on/off state into the linked MenuTab's Interactable flag. The listener is
 * added in OnEnable and removed in OnDisable, so re-enabling does not register it twice.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent( typeof( Toggle ) )]
public class MenuTabToggle : MonoBehaviour
{
    public MenuTab Tab;

    private Toggle m_Toggle;

    protected virtual void Awake()
    {
        this.m_Toggle = this.GetComponent<Toggle>();
    }

    protected virtual void OnEnable()
    {
        this.m_Toggle.onValueChanged.AddListener( this.Switch );
    }

    protected virtual void OnDisable()
    {
        this.m_Toggle.onValueChanged.RemoveListener( this.Switch );
    }

    private void Switch( bool enable )
    {
        // An unassigned Tab fails Unity's object check, so the change is ignored.
        if( this.Tab )
        {
            this.Tab.Interactable = enable;
        }
    }
}
