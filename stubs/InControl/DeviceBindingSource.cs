// Stand-in for the InControl input library (not available here): a gamepad control binding; no gamepad is present, so it never fires.
namespace InControl
{
    public class DeviceBindingSource : BindingSource
    {
        internal const string Kind = "Device";

        readonly InputControlType control;

        public DeviceBindingSource(InputControlType control)
        {
            this.control = control;
        }

        public override string Name
        {
            get { return control.ToString(); }
        }

        public override string DeviceName
        {
            get { return "Controller"; }
        }

        internal override bool IsPressed
        {
            get { return false; }
        }

        internal override bool WasPressed
        {
            get { return false; }
        }

        internal override string Serialize()
        {
            return Kind + ":" + control;
        }
    }
}
