/*
 * Declares a control component with no behavior beyond the base class's caching of PlayerControls.
 */
using UnityEngine;
using CnControls;
using InControl;

public class GlideControl : CAndWControl
{
    
}
