// Stand-in for Unity's engine (UnityEngine): pointer input and the screen. The start sets the pointer each frame.
// Written from the game's calls; not Unity's code.
namespace UnityEngine
{
    public enum KeyCode { Mouse0, Mouse1 }

    public static class Input
    {
        static bool[] buttons = new bool[2];
        static bool[] previousButtons = new bool[2];

        // Pixels, y up.
        public static Vector3 mousePosition { get; private set; }

        // For the start: the pointer in pixels (y up) and the buttons held this frame.
        public static void SetPointer(Vector2 pixels, bool button0, bool button1)
        {
            mousePosition = new Vector3(pixels.x, pixels.y, 0);
            buttons[0] = button0;
            buttons[1] = button1;
        }

        public static bool GetMouseButton(int button) { return buttons[button]; }

        public static bool GetMouseButtonDown(int button) { return buttons[button] && !previousButtons[button]; }

        public static bool GetMouseButtonUp(int button) { return !buttons[button] && previousButtons[button]; }

        public static bool GetKeyDown(KeyCode key)
        {
            if (key == KeyCode.Mouse0) return GetMouseButtonDown(0);
            if (key == KeyCode.Mouse1) return GetMouseButtonDown(1);
            return false;
        }

        // Called by the core at the very end of each frame.
        internal static void EndFrame()
        {
            previousButtons[0] = buttons[0];
            previousButtons[1] = buttons[1];
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1136;
        public static int height { get; set; } = 640;
        public static float dpi { get; set; } = 326f;
    }
}
