/*
 * Defines the game's input actions on top of InControl's PlayerActionSet and provides a factory
 * that gives them default keyboard and controller bindings. The constructor creates each named
 * button action and pairs some of them into one-axis actions, so Steering, Speed, Tilt and Roll
 * each read as one value driven by two buttons. CreateWithDefaultBindings adds a key and a
 * controller control to every button action, then sets the rules and callbacks that apply when the
 * player rebinds a control at run time.
 */
using InControl;

public class PlayerActions : PlayerActionSet
{
    public readonly PlayerAction Acceleration;
    public readonly PlayerAction Brake;
    public readonly PlayerAction Mode;
    public readonly PlayerAction SkillCheck;
    public readonly PlayerAction HandBrake;
    public readonly PlayerAction CarReset;
    public readonly PlayerAction Left;
    public readonly PlayerAction Right;
    public readonly PlayerAction Jump;
    public readonly PlayerAction Photo;
    public readonly PlayerAction Pause;
    public readonly PlayerAction Score;

    public readonly PlayerAction TiltL;
    public readonly PlayerAction TiltR;
    public readonly PlayerAction RollL;
    public readonly PlayerAction RollR;

    public readonly PlayerAction CameraMode;
    public readonly PlayerAction CameraFollow;

    /// <summary>
    /// One-axis actions built from TiltL/TiltR and RollL/RollR, so callers read a single signed
    /// value instead of polling two buttons.
    /// </summary>
    public readonly PlayerOneAxisAction Tilt;
    public readonly PlayerOneAxisAction Roll;

    /// <summary>
    /// Steering combines Left/Right and Speed combines Brake/Acceleration in the same way.
    /// </summary>
    public readonly PlayerOneAxisAction Steering;
    public readonly PlayerOneAxisAction Speed;

    public PlayerActions()
    {
        // The order of creation here is the order in which actions appear in the set's Actions
        // list, which PlayerControls walks to build one UI row per action. The strings become the
        // action names shown as row labels.
        Acceleration = CreatePlayerAction("Acceleration");
        Brake = CreatePlayerAction("Brake");
        SkillCheck = CreatePlayerAction("SkillCheck");
        Mode = CreatePlayerAction("Mode");
        HandBrake = CreatePlayerAction("HandBrake");
        CarReset = CreatePlayerAction("CarReset");
        Left = CreatePlayerAction("Steering Left");
        Right = CreatePlayerAction("Steering Right");
        Jump = CreatePlayerAction("Jump");
        Photo = CreatePlayerAction("Photo");
        Pause = CreatePlayerAction("Pause");
        Score = CreatePlayerAction("Score");
        // InControl takes the negative action first and the positive action second. Left therefore
        // pushes Steering toward -1 and Right toward +1, and Brake pushes Speed toward -1 while
        // Acceleration pushes it toward +1. The paired actions must already exist, so these calls
        // come after the button actions are created.
        Steering = CreateOneAxisPlayerAction(Left, Right);
        Speed = CreateOneAxisPlayerAction(Brake, Acceleration);


        TiltL = CreatePlayerAction("TiltL");
        TiltR = CreatePlayerAction("TiltR");
        RollL = CreatePlayerAction("RollL");
        RollR = CreatePlayerAction("RollR");

        CameraMode = CreatePlayerAction("CameraMode");
        CameraFollow = CreatePlayerAction("CameraFollow");

        Tilt = CreateOneAxisPlayerAction(TiltL, TiltR);
        Roll = CreateOneAxisPlayerAction(RollL, RollR);
    }


    /// <summary>
    /// Builds a fresh action set with defaults and listen options. Saved bindings are not applied
    /// here; PlayerControls calls Load on the result afterwards to override them.
    /// </summary>
    public static PlayerActions CreateWithDefaultBindings()
    {
        var playerActions = new PlayerActions();

        // Each action gets its key before its controller control. PlayerControls shows Bindings[0]
        // in the keyboard column and Bindings[1] in the gamepad column, so reordering these calls
        // swaps what those columns display and which binding their buttons replace.
        playerActions.TiltL.AddDefaultBinding(Key.S);
        playerActions.TiltL.AddDefaultBinding(InputControlType.LeftStickDown);
        playerActions.TiltR.AddDefaultBinding(Key.W);
        playerActions.TiltR.AddDefaultBinding(InputControlType.LeftStickUp);

        playerActions.RollL.AddDefaultBinding(Key.B);
        playerActions.RollL.AddDefaultBinding(InputControlType.RightStickLeft);
        playerActions.RollR.AddDefaultBinding(Key.M);
        playerActions.RollR.AddDefaultBinding(InputControlType.RightStickRight);

        playerActions.Acceleration.AddDefaultBinding(Key.W);
        playerActions.Acceleration.AddDefaultBinding(InputControlType.RightTrigger);
        playerActions.Brake.AddDefaultBinding(Key.S);
        playerActions.Brake.AddDefaultBinding(InputControlType.LeftTrigger);

        playerActions.CameraFollow.AddDefaultBinding(Key.F);
        playerActions.CameraFollow.AddDefaultBinding(InputControlType.DPadUp);
        playerActions.CameraMode.AddDefaultBinding(Key.V);
        playerActions.CameraMode.AddDefaultBinding(InputControlType.DPadDown);

        playerActions.Brake.AddDefaultBinding(Key.S);
        playerActions.Brake.AddDefaultBinding(InputControlType.LeftTrigger);
        playerActions.HandBrake.AddDefaultBinding(Key.Space);
        playerActions.HandBrake.AddDefaultBinding(InputControlType.Action2);
        playerActions.Mode.AddDefaultBinding(Key.E);
        playerActions.Mode.AddDefaultBinding(InputControlType.LeftBumper);
        playerActions.Jump.AddDefaultBinding(Key.N);
        playerActions.Jump.AddDefaultBinding(InputControlType.Action1);
        playerActions.Photo.AddDefaultBinding(Key.P);
        playerActions.Photo.AddDefaultBinding(InputControlType.Back);
        playerActions.Pause.AddDefaultBinding(Key.Escape);
        playerActions.Pause.AddDefaultBinding(InputControlType.Start);
        playerActions.Score.AddDefaultBinding(Key.Tab);
        playerActions.Score.AddDefaultBinding(InputControlType.Action4);
        playerActions.SkillCheck.AddDefaultBinding(Key.Q);
        playerActions.SkillCheck.AddDefaultBinding(InputControlType.RightBumper);
        playerActions.CarReset.AddDefaultBinding(Key.R);
        playerActions.CarReset.AddDefaultBinding(InputControlType.Action3);
        playerActions.Left.AddDefaultBinding(Key.A);
        playerActions.Right.AddDefaultBinding(Key.D);
        playerActions.Left.AddDefaultBinding(InputControlType.LeftStickLeft);
        playerActions.Right.AddDefaultBinding(InputControlType.LeftStickRight);

        // These options govern interactive rebinding. Controllers InControl does not recognise can
        // still supply bindings, and an action may hold at most two bindings, matching the two
        // columns in the controls UI.
        playerActions.ListenOptions.IncludeUnknownControllers = true;
        playerActions.ListenOptions.MaxAllowedBindings = 2;
        // A binding already used by another action is accepted, and the other action loses it, so
        // one control is never left driving two actions after a rebind.
        playerActions.ListenOptions.AllowDuplicateBindingsPerSet = true;
        playerActions.ListenOptions.UnsetDuplicateBindingsOnSet = true;

        // Called when a binding is found but before it is accepted. Let's you stop binding based on cirteria.
        playerActions.ListenOptions.OnBindingFound = (action, binding) => {
            // Pressing Escape while listening cancels the rebind. Returning false rejects Escape
            // as a binding, so the old binding stays in place.
            if (binding == new KeyBindingSource(Key.Escape))
            {
                action.StopListeningForBinding();
                return false;
            }
            return true;
        };

        // Called when a valid binding is added.
        playerActions.ListenOptions.OnBindingAdded += (action, binding) => {
            UnityEngine.Debug.Log("Binding added... " + binding.DeviceName + ": " + binding.Name);
        };

        // Called when a binding is rejected, ie because of settings or duplicates.
        playerActions.ListenOptions.OnBindingRejected += (action, binding, reason) => {
            UnityEngine.Debug.Log("Binding rejected... " + reason);
        };

        return playerActions;
    }
}
