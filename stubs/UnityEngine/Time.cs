// Stand-in for UnityEngine.Time (Unity engine): the frame clock, advanced by Engine.Step.
namespace UnityEngine
{
    /// <summary>Frame time, set by Engine.Step.</summary>
    public static class Time
    {
        /// <summary>Seconds the current frame stands for.</summary>
        public static float deltaTime { get; internal set; }
        /// <summary>Seconds since the engine started (sum of the frames' deltaTime).</summary>
        public static float time { get; internal set; }
        /// <summary>Frames run so far.</summary>
        public static int frameCount { get; internal set; }
    }
}
