// Stand-in for the Unity engine (UnityEngine.dll): only the members this project calls.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Escape,
        Home,
        JoystickButton7
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        private static Vector3 mouse;
        private static bool mouseDown;

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && mouseDown;
        }

        public static Vector3 mousePosition
        {
            get { return mouse; }
        }

        // Host-facing: the key reads as pressed during the next Engine.Frame.
        public static void PressKey(KeyCode key)
        {
            keysDown.Add(key);
        }

        // Host-facing: pointer position and whether button 0 is held.
        public static void SetMouse(float x, float y, bool down)
        {
            mouse = new Vector3(x, y, 0);
            mouseDown = down;
        }

        internal static void EndFrame()
        {
            keysDown.Clear();
        }
    }
}
