/*
 * Base class for the control components. Each one caches the PlayerControls on its GameObject in
 * Awake, so subclasses can subscribe to its events in Start.
 */
using UnityEngine;
using CnControls;

[RequireComponent(typeof(PlayerControls))]
public abstract class CAndWControl : MonoBehaviour
{
    public static PlayerDirection DirectionFromX(float x)
    {
        // Exactly 0 counts as Right; only negative x gives Left.
        if (x < 0)
            return PlayerDirection.Left;
        else
            return PlayerDirection.Right;
    }

    protected PlayerControls controls;

    protected virtual void Awake()
    {
        // RequireComponent ensures the component exists, and Awake runs before any subclass Start
        // uses controls.
        controls = GetComponent<PlayerControls>();
    }
}
