// Stand-in for UnityEngine.Input (state the host sets for one frame), KeyCode and Physics2D.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Menu = 319 }

    public static class Input
    {
        static readonly HashSet<string> buttonsDown = new();
        static readonly HashSet<KeyCode> keysDown = new();
        static readonly Dictionary<string, float> axes = new();
        static readonly bool[] mouseDown = new bool[3], mouseUp = new bool[3];

        public static Vector3 mousePosition { get; internal set; }
        public static Vector2 mouseScrollDelta { get; private set; }
        internal static bool pointerOverUI;
        /// <summary>
        /// A button or axis name the host never set reads as false or 0 here, while Unity throws an
        /// ArgumentException for a name that is not set up in its input settings.
        /// </summary>
        public static bool GetButtonDown(string buttonName) => buttonsDown.Contains(buttonName);
        public static float GetAxisRaw(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0f;
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        public static bool GetMouseButtonDown(int button) => mouseDown[button];
        public static bool GetMouseButtonUp(int button) => mouseUp[button];

        // Host side: each of these holds for the next Engine.Step only (mousePosition stays).
        public static void SetButtonDown(string buttonName) => buttonsDown.Add(buttonName);
        public static void SetKeyDown(KeyCode key) => keysDown.Add(key);
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;
        public static void SetMousePosition(Vector3 position) => mousePosition = position;
        public static void SetMouseButtonDown(int button) => mouseDown[button] = true;
        public static void SetMouseButtonUp(int button) => mouseUp[button] = true;
        public static void SetMouseScroll(float y) => mouseScrollDelta = new Vector2(0, y);
        public static void SetPointerOverUI(bool over) => pointerOverUI = over;

        internal static void EndFrame()
        {
            buttonsDown.Clear(); keysDown.Clear(); axes.Clear();
            System.Array.Clear(mouseDown); System.Array.Clear(mouseUp);
            mouseScrollDelta = Vector2.zero;
            pointerOverUI = false;
        }
    }

    // No colliders here: every ray hits nothing (the host delivers world clicks itself).
    public static class Physics2D
    {
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => default;
    }

    public struct RaycastHit2D
    {
        public Transform transform => null;
    }
}
