// Stand-in for Unity's Input: answers from what the host fed it (Host.PressKey, Host.MousePosition...).
// A key pressed by the host is down for the one frame that follows.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Space = 32,
        Alpha1 = 49,
        Alpha2 = 50,
        Escape = 27,
        F3 = 284,
        F5 = 286,
        F6 = 287,
        F7 = 288,
        F8 = 289,
        F9 = 290,
        F10 = 291,
        F11 = 292,
        F12 = 293,
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_Pressed = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        static float s_Scroll, s_ScrollThisFrame;

        internal static Vector3 s_MousePosition;
        internal static bool s_MouseHeld;

        public static Vector3 mousePosition { get { return s_MousePosition; } }

        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }

        public static bool GetKey(string name)
        {
            // Every other name gives false here; Unity answers for any key name it knows and
            // throws on unknown ones.
            return name == "mouse 0" && s_MouseHeld;
        }

        public static float GetAxis(string axisName)
        {
            return axisName == "Mouse ScrollWheel" ? s_ScrollThisFrame : 0f;
        }

        internal static void Press(KeyCode key) { s_Pressed.Add(key); }
        internal static void Scroll(float amount) { s_Scroll += amount; }

        internal static void BeginFrame()
        {
            s_Down.UnionWith(s_Pressed);
            s_Pressed.Clear();
            s_ScrollThisFrame = s_Scroll;
            s_Scroll = 0f;
        }

        internal static void EndFrame()
        {
            s_Down.Clear();
            s_ScrollThisFrame = 0f;
        }

        internal static void ResetAll()
        {
            s_Pressed.Clear();
            s_Down.Clear();
            s_Scroll = s_ScrollThisFrame = 0f;
            s_MousePosition = Vector3.zero;
            s_MouseHeld = false;
        }
    }
}
