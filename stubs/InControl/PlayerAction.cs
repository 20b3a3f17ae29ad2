// Stand-in for the InControl input library (not available here): a named action pressed through any of its bindings.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace InControl
{
    public class PlayerAction : OneAxisInputControl
    {
        readonly PlayerActionSet owner;
        readonly List<BindingSource> defaultBindings = new List<BindingSource>();
        readonly List<BindingSource> bindings = new List<BindingSource>();
        readonly ReadOnlyCollection<BindingSource> bindingsView;

        bool isPressed;
        bool wasPressed;

        internal PlayerAction(string name, PlayerActionSet owner)
        {
            Name = name;
            this.owner = owner;
            bindingsView = bindings.AsReadOnly();
        }

        public string Name { get; }

        public ReadOnlyCollection<BindingSource> Bindings
        {
            get { return bindingsView; }
        }

        public override bool IsPressed
        {
            get
            {
                owner.Update();
                return isPressed;
            }
        }

        public override bool WasPressed
        {
            get
            {
                owner.Update();
                return wasPressed;
            }
        }

        /// <summary>
        /// Value is only 0 or 1 in this stub, unlike InControl, where analog bindings such as
        /// triggers or sticks give values in between.
        /// </summary>
        public override float Value
        {
            get { return IsPressed ? 1f : 0f; }
        }

        public void AddDefaultBinding(Key key)
        {
            AddDefaultBinding(new KeyBindingSource(key));
        }

        public void AddDefaultBinding(InputControlType control)
        {
            AddDefaultBinding(new DeviceBindingSource(control));
        }

        public void ListenForBindingReplacing(BindingSource binding)
        {
            owner.StartListening(this, binding);
        }

        public void StopListeningForBinding()
        {
            owner.StopListening(this);
        }

        void AddDefaultBinding(BindingSource binding)
        {
            if (!defaultBindings.Contains(binding))
            {
                defaultBindings.Add(binding);
            }
            if (!bindings.Contains(binding))
            {
                bindings.Add(binding);
            }
        }

        internal void Sample()
        {
            bool pressed = false;
            bool down = false;
            foreach (BindingSource binding in bindings)
            {
                pressed |= binding.IsPressed;
                down |= binding.WasPressed;
            }
            isPressed = pressed;
            wasPressed = pressed && down;
        }

        internal bool HasBinding(BindingSource binding)
        {
            return bindings.Contains(binding);
        }

        internal void RemoveBinding(BindingSource binding)
        {
            bindings.RemoveAll(b => b == binding);
        }

        internal void ReplaceBinding(BindingSource replaced, BindingSource binding, uint maxAllowed)
        {
            int index = replaced is null ? -1 : bindings.IndexOf(replaced);
            if (index >= 0)
            {
                bindings[index] = binding;
                return;
            }
            bindings.Add(binding);
            while (maxAllowed > 0 && bindings.Count > maxAllowed)
            {
                bindings.RemoveAt(0);
            }
        }

        internal void SetBindings(IEnumerable<BindingSource> loaded)
        {
            bindings.Clear();
            foreach (BindingSource binding in loaded)
            {
                if (!bindings.Contains(binding))
                {
                    bindings.Add(binding);
                }
            }
        }

        internal void ResetBindings()
        {
            bindings.Clear();
            bindings.AddRange(defaultBindings);
        }

        internal List<string> SerializeBindings()
        {
            return bindings.ConvertAll(b => b.Serialize());
        }
    }
}
