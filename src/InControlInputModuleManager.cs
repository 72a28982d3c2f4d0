/*
 * Feeds UI navigation from InControl. While enabled, it owns a set of Submit, Cancel and direction
 * actions with default gamepad and keyboard bindings, wired into the InControlInputModule on the
 * same object. Awake makes sure the InControl manager exists first. OnEnable builds a fresh set
 * and OnDisable destroys it, so each enable starts from the defaults.
 */
using UnityEngine;
using InControl;

[RequireComponent(typeof(InControlInputModule))]
public class InControlInputModuleManager: MonoBehaviour
{
    /// <summary>
    /// Move combines the four direction actions into one two-axis action, with Left and Right on x
    /// and Down and Up on y.
    /// </summary>
    public class InputModuleControls: PlayerActionSet
    {
        public PlayerAction Submit;
        public PlayerAction Cancel;
        public PlayerAction Left;
        public PlayerAction Right;
        public PlayerAction Down;
        public PlayerAction Up;
        public PlayerTwoAxisAction Move;

        public InputModuleControls()
        {
            Submit = CreatePlayerAction("Submit");
            Cancel = CreatePlayerAction("Cancel");
            Left = CreatePlayerAction("Left");
            Right = CreatePlayerAction("Right");
            Up = CreatePlayerAction("Up");
            Down = CreatePlayerAction("Down");
            Move = CreateTwoAxisPlayerAction(Left, Right, Down, Up);
        }
    }

    private InputModuleControls controls;

    protected virtual void Awake()
    {
        InControlHelper.EnsureInstance();
    }

    protected virtual void OnEnable()
    {
        // Controls are created before they are assigned, so the module receives the actions of the
        // current set.
        CreateControls();

        InControlInputModule inputModule = GetComponent<InControlInputModule>();
        if(inputModule)
        {
            inputModule.SubmitAction = controls.Submit;
            inputModule.CancelAction = controls.Cancel;
            inputModule.MoveAction = controls.Move;
        }
    }

    protected virtual void OnDisable()
    {
        DestroyControls();
    }

    void CreateControls()
    {
        controls = new InputModuleControls();

        // Each action takes a gamepad control plus keys. The directions accept the left stick, the
        // D-pad, the arrow keys and WASD.
        controls.Submit.AddDefaultBinding(InputControlType.Action1);
        controls.Submit.AddDefaultBinding(new[]{ Key.Return });
        controls.Submit.AddDefaultBinding(new[]{ Key.Space });
        controls.Submit.AddDefaultBinding(new[]{ Key.PadEnter });

        controls.Cancel.AddDefaultBinding(InputControlType.Action2);
        controls.Cancel.AddDefaultBinding(new[]{ Key.Escape });

        controls.Left.AddDefaultBinding(InputControlType.LeftStickLeft);
        controls.Left.AddDefaultBinding(InputControlType.DPadLeft);
        controls.Left.AddDefaultBinding(new[]{ Key.LeftArrow });
        controls.Left.AddDefaultBinding(new[]{ Key.A });

        controls.Right.AddDefaultBinding(InputControlType.LeftStickRight);
        controls.Right.AddDefaultBinding(InputControlType.DPadRight);
        controls.Right.AddDefaultBinding(new[]{ Key.RightArrow });
        controls.Right.AddDefaultBinding(new[]{ Key.D });

        controls.Down.AddDefaultBinding(InputControlType.LeftStickDown);
        controls.Down.AddDefaultBinding(InputControlType.DPadDown);
        controls.Down.AddDefaultBinding(new[]{ Key.DownArrow });
        controls.Down.AddDefaultBinding(new[]{ Key.S });

        controls.Up.AddDefaultBinding(InputControlType.LeftStickUp);
        controls.Up.AddDefaultBinding(InputControlType.DPadUp);
        controls.Up.AddDefaultBinding(new[]{ Key.UpArrow });
        controls.Up.AddDefaultBinding(new[]{ Key.W });
    }

    void DestroyControls()
    {
        // The module keeps its references to these actions until the next OnEnable assigns new
        // ones.
        controls.Destroy();
    }
}
