// Stand-in for the Unity engine: Input and KeyCode; the host fills the state, the end of each frame clears it.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        internal static Vector3 mouse;
        internal static Vector2 scroll;
        internal static bool leftHeld;
        internal static bool leftDown;
        internal static bool rightHeld;
        internal static bool rightDown;
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static Vector3 mousePosition
        {
            get { return mouse; }
        }

        public static Vector2 mouseScrollDelta
        {
            get { return scroll; }
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            // Any index other than 0 and 1 gives false here and in GetMouseButtonDown, so the
            // middle button (2), which Unity reports, never reads as pressed.
            return button == 0 ? leftHeld : button == 1 && rightHeld;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 ? leftDown : button == 1 && rightDown;
        }

        // The left button is only ever clicked for one frame; the right one stays held.
        internal static void EndFrame()
        {
            leftDown = false;
            leftHeld = false;
            rightDown = false;
            scroll = Vector2.zero;
            keysDown.Clear();
        }
    }

    public enum KeyCode
    {
        None = 0,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        Alpha9 = 57,
        A = 97,
        B = 98,
        C = 99,
        D = 100,
        E = 101,
        F = 102,
        G = 103,
        H = 104,
        I = 105,
        J = 106,
        K = 107,
        L = 108,
        M = 109,
        N = 110,
        O = 111,
        P = 112,
        Q = 113,
        R = 114,
        S = 115,
        T = 116,
        U = 117,
        V = 118,
        W = 119,
        X = 120,
        Y = 121,
        Z = 122
    }
}
