// Stand-in for UnityEngine.Input (Unity engine): the pointer, fed by the host.
namespace UnityEngine
{
    /// <summary>One pointer (mouse or finger), set by the host with SetMouse. Down/Up last one frame.</summary>
    public static class Input
    {
        static Vector3 s_position;
        static bool s_held, s_pendingDown, s_pendingUp, s_down, s_up;

        public static Vector3 mousePosition { get { return s_position; } }
        public static bool GetMouseButton(int button) { return button == 0 && s_held; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && s_up; }
        /// <summary>1 while the finger is on the screen (and on the frames it touches or lifts).</summary>
        public static int touchCount { get { return s_held || s_down || s_up ? 1 : 0; } }

        /// <summary>Stand-in API: moves the pointer and presses or releases it; seen from the next frame.</summary>
        public static void SetMouse(Vector3 position, bool down) {
            s_position = position;
            if (down && !s_held) s_pendingDown = true;
            if (!down && s_held) s_pendingUp = true;
            s_held = down;
        }

        internal static void BeginFrame() {
            s_down = s_pendingDown;
            s_up = s_pendingUp;
            s_pendingDown = s_pendingUp = false;
        }

        internal static void Reset() {
            s_position = Vector3.zero;
            s_held = s_pendingDown = s_pendingUp = s_down = s_up = false;
        }
    }
}
