// Stand-in for Unity's Input and KeyCode (the engine is not available here): key, button and mouse
// state that the start and the tests set between frames; a key pressed before a frame reads as
// "down" during that frame.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly Dictionary<KeyCode, int> downFrame = new Dictionary<KeyCode, int>();
        static Vector3 mouse;
        static Vector3 mouseDelta;
        static int mouseFrame = -1;

        public static void SetKey(KeyCode key, bool down)
        {
            if (down && held.Add(key))
            {
                downFrame[key] = Time.frameCount + 1;
            }
            else if (!down)
            {
                held.Remove(key);
            }
        }

        public static void MoveMouse(Vector3 position)
        {
            mouseDelta = position - mouse;
            mouse = position;
            mouseFrame = Time.frameCount + 1;
        }

        internal static void Reset()
        {
            held.Clear();
            downFrame.Clear();
            mouse = Vector3.zero;
            mouseDelta = Vector3.zero;
        }

        public static bool GetKey(KeyCode key)
        {
            return held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return held.Contains(key) && downFrame.TryGetValue(key, out int frame) && frame == Time.frameCount;
        }

        public static bool anyKey
        {
            get { return held.Count > 0; }
        }

        public static bool GetMouseButton(int button)
        {
            return held.Contains(KeyCode.Mouse0 + button);
        }

        public static Vector3 mousePosition
        {
            get { return mouse; }
        }

        /// <summary>
        /// Only "Mouse X" and "Mouse Y" give values, the last MoveMouse delta during the next
        /// frame; other names give 0, though Unity's default Horizontal and Vertical axes read the
        /// arrow and WASD keys.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            if (mouseFrame != Time.frameCount)
            {
                return 0f;
            }
            return axisName == "Mouse X" ? mouseDelta.x : axisName == "Mouse Y" ? mouseDelta.y : 0f;
        }

        /// <summary>
        /// Only "Cancel" (Escape) is mapped; other names give false, though Unity's default Jump
        /// button reads Space.
        /// </summary>
        public static bool GetButtonDown(string buttonName)
        {
            return buttonName == "Cancel" && GetKeyDown(KeyCode.Escape);
        }
    }
}
