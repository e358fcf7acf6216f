// Stand-in for UnityEngine.Screen (Unity engine): the screen size in pixels, set by the host.
namespace UnityEngine
{
    /// <summary>Screen size in pixels; the host may change it (default 1080x1920 portrait).</summary>
    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }
}
