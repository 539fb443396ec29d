// Stand-in for Unity's Application: always playing; the editor only when the host says so; Quit ends the
// host's frame loop; OpenURL logs the address, as there is no browser here.
namespace UnityEngine
{
    public static class Application
    {
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return Host.IsEditor; } }

        public static void Quit() { Host.QuitRequested = true; }

        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
    }
}
