// Stand-in for the InControl input library (not available here): gamepad controls an action can be bound to.
namespace InControl
{
    public enum InputControlType
    {
        None,
        Action1,
        Action2,
        Action3,
        Action4,
        Back,
        Start,
        DPadUp,
        DPadDown,
        LeftBumper,
        RightBumper,
        LeftTrigger,
        RightTrigger,
        LeftStickUp,
        LeftStickDown,
        LeftStickLeft,
        LeftStickRight,
        RightStickLeft,
        RightStickRight
    }
}
