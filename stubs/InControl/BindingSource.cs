// Stand-in for the InControl input library (not available here): one input (key or gamepad control) bound to an action.
using System;

namespace InControl
{
    public abstract class BindingSource
    {
        internal BindingSource()
        {
        }

        public abstract string Name { get; }

        public abstract string DeviceName { get; }

        internal abstract bool IsPressed { get; }

        internal abstract bool WasPressed { get; }

        internal abstract string Serialize();

        internal static BindingSource Deserialize(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            int colon = text.IndexOf(':');
            if (colon < 0)
            {
                return null;
            }
            string kind = text.Substring(0, colon);
            string value = text.Substring(colon + 1);
            if (kind == KeyBindingSource.Kind && Enum.TryParse(value, out Key key))
            {
                return new KeyBindingSource(key);
            }
            if (kind == DeviceBindingSource.Kind && Enum.TryParse(value, out InputControlType control))
            {
                return new DeviceBindingSource(control);
            }
            return null;
        }

        public override bool Equals(object obj)
        {
            BindingSource other = obj as BindingSource;
            return other != null && Serialize() == other.Serialize();
        }

        public override int GetHashCode()
        {
            return Serialize().GetHashCode();
        }

        public override string ToString()
        {
            return DeviceName + ": " + Name;
        }

        public static bool operator ==(BindingSource a, BindingSource b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            if (a is null || b is null)
            {
                return false;
            }
            return a.Equals(b);
        }

        public static bool operator !=(BindingSource a, BindingSource b)
        {
            return !(a == b);
        }
    }
}
