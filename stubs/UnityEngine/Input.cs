// Stand-in for the Unity engine's input: the host sets it (keys down for one frame, buttons held, axes,
// pointer, clicks and touches); the scripts read it.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { A, B, C, D, M, N, S, W, Space, Escape, LeftControl, RightControl, UpArrow, DownArrow }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 deltaPosition;
    }

    public static class Input
    {
        static readonly HashSet<string> keysDown = new HashSet<string>(), held = new HashSet<string>(), buttonsDown = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly List<Touch> touches = new List<Touch>();
        static bool clicked;
        public static Vector3 mousePosition;
        public static string[] joystickNames = new string[0];

        public static bool GetKeyDown(KeyCode key) => GetKeyDown(key.ToString());
        public static bool GetKeyDown(string name) => keysDown.Contains(name.ToLowerInvariant());
        public static bool GetButton(string name) => held.Contains(name);
        public static bool GetButtonDown(string name) => buttonsDown.Contains(name);
        /// <summary>
        /// An axis that was never set reads 0 here, whereas Unity throws an ArgumentException for
        /// an axis not set up in its Input Manager.
        /// </summary>
        public static float GetAxis(string name) => axes.TryGetValue(name, out var value) ? value : 0;
        /// <summary>
        /// Only button 0 can ever read as down here, whereas Unity reports each mouse button.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && clicked;
        public static int touchCount => touches.Count;
        public static Touch GetTouch(int index) => touches[index];
        public static string[] GetJoystickNames() => joystickNames;

        // The host's side.
        public static void KeyDown(string name) => keysDown.Add(name.ToLowerInvariant());
        public static void Click() => clicked = true;
        public static void SetAxis(string name, float value) => axes[name] = value;
        public static void MoveTouch(float dx, float dy) => touches.Add(new Touch { phase = TouchPhase.Moved, deltaPosition = new Vector2(dx, dy) });

        public static void Hold(string button, bool down)
        {
            if (!down) held.Remove(button);
            else if (held.Add(button)) buttonsDown.Add(button);
        }

        internal static void EndFrame()
        {
            keysDown.Clear();
            buttonsDown.Clear();
            touches.Clear();
            clicked = false;
        }

        internal static void Reset()
        {
            EndFrame();
            held.Clear();
            axes.Clear();
            mousePosition = new Vector3(Screen.width / 2, Screen.height / 2, 0);
            joystickNames = new string[0];
        }
    }
}
