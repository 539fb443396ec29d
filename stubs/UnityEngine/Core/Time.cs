// Stand-in for Unity's Time: a simulated clock that the host's frame loop steps with a fixed delta.
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static int frameCount { get; private set; }
        public static int renderedFrameCount { get { return frameCount; } }
        public static float unscaledDeltaTime { get { return deltaTime; } }
        public static float unscaledTime { get { return time; } }
        public static float realtimeSinceStartup { get { return time; } }

        internal static void Advance(float delta)
        {
            frameCount++;
            deltaTime = delta;
            time += delta;
        }

        internal static void ResetAll()
        {
            deltaTime = 0f;
            time = 0f;
            frameCount = 0;
        }
    }
}
