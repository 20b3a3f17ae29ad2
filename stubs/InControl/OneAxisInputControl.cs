// Stand-in for the InControl input library (not available here): the readable state shared by actions, with the bool and float conversions.
namespace InControl
{
    public abstract class OneAxisInputControl
    {
        internal OneAxisInputControl()
        {
        }

        public abstract bool IsPressed { get; }

        public abstract bool WasPressed { get; }

        public abstract float Value { get; }

        public static implicit operator bool(OneAxisInputControl control)
        {
            return !(control is null) && control.IsPressed;
        }

        public static implicit operator float(OneAxisInputControl control)
        {
            return control is null ? 0f : control.Value;
        }
    }
}
