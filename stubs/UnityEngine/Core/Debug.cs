// Stand-in for Unity's Debug: log lines go to the host's log (Host.LogWriter and Host.Logs).
namespace UnityEngine
{
    public static class Debug
    {
        public static bool isDebugBuild { get { return Host.IsEditor; } }

        public static void Log(object message) { Host.Write("Log: " + message); }
        public static void LogWarning(object message) { Host.Write("Warning: " + message); }
        public static void LogError(object message) { Host.Write("Error: " + message); }
    }
}
