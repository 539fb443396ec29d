// Stand-in for Unity's Cursor (with CursorMode) and RenderSettings: there is no window or renderer here, so
// they keep what the game set. Host.Reset restores them (ResetAll).
namespace UnityEngine
{
    public enum CursorMode { Auto = 0, ForceSoftware = 1 }

    public static class Cursor
    {
        /// <summary>Host-side read: the cursor texture last set; null for the system's arrow.</summary>
        public static Texture2D current { get; private set; }

        /// <summary>Host-side read: the hotspot last set, in pixels from the texture's top-left.</summary>
        public static Vector2 hotspot { get; private set; }

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            current = texture;
            Cursor.hotspot = hotspot;
        }

        internal static void ResetAll()
        {
            current = null;
            hotspot = Vector2.zero;
        }
    }

    public static class RenderSettings
    {
        /// <summary>The getter is for the host.</summary>
        public static float ambientIntensity { get; set; } = 1f;

        internal static void ResetAll()
        {
            ambientIntensity = 1f;
        }
    }
}
