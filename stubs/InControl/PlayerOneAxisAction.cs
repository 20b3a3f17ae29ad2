// Stand-in for the InControl input library (not available here): an axis from -1 (negative action) to +1 (positive action).
namespace InControl
{
    public class PlayerOneAxisAction : OneAxisInputControl
    {
        readonly PlayerAction negative;
        readonly PlayerAction positive;

        internal PlayerOneAxisAction(PlayerAction negative, PlayerAction positive)
        {
            this.negative = negative;
            this.positive = positive;
        }

        public override float Value
        {
            get { return positive.Value - negative.Value; }
        }

        public override bool IsPressed
        {
            get { return Value != 0f; }
        }

        public override bool WasPressed
        {
            get { return IsPressed && (negative.WasPressed || positive.WasPressed); }
        }
    }
}
