// Stand-in for the InControl input library (not available here): a keyboard key binding, read through UnityEngine.Input.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace InControl
{
    public class KeyBindingSource : BindingSource
    {
        internal const string Kind = "Key";

        static readonly Dictionary<Key, KeyCode> keyCodes = BuildKeyCodes();

        readonly Key key;

        public KeyBindingSource(Key key)
        {
            this.key = key;
        }

        public override string Name
        {
            get { return key.ToString(); }
        }

        public override string DeviceName
        {
            get { return "Keyboard"; }
        }

        internal override bool IsPressed
        {
            get { return keyCodes.TryGetValue(key, out KeyCode code) && Input.GetKey(code); }
        }

        internal override bool WasPressed
        {
            get { return keyCodes.TryGetValue(key, out KeyCode code) && Input.GetKeyDown(code); }
        }

        internal override string Serialize()
        {
            return Kind + ":" + key;
        }

        internal static IEnumerable<KeyValuePair<Key, KeyCode>> KeyCodes
        {
            get { return keyCodes; }
        }

        static Dictionary<Key, KeyCode> BuildKeyCodes()
        {
            Dictionary<Key, KeyCode> result = new Dictionary<Key, KeyCode>();
            foreach (Key key in Enum.GetValues<Key>())
            {
                if (key == Key.None)
                {
                    continue;
                }
                string name = key.ToString();
                if (name.Length == 4 && name.StartsWith("Key") && char.IsDigit(name[3]))
                {
                    name = "Alpha" + name[3];
                }
                if (Enum.TryParse(name, out KeyCode code))
                {
                    result[key] = code;
                }
            }
            return result;
        }
    }
}
