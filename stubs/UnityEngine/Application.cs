// Stand-in for UnityEngine.Application (Unity engine): play state and quit request.
namespace UnityEngine
{
    /// <summary>Always playing; Quit only raises a flag the host reads.</summary>
    public static class Application
    {
        public static bool isPlaying { get { return true; } }
        /// <summary>Set by Quit(); the host stops when it sees it.</summary>
        public static bool quitRequested;

        public static void Quit() { quitRequested = true; }
    }
}
