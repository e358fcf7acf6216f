// Stand-in for the Unity Ads package (UnityEngine.Advertisements): only the video result enum.
namespace UnityEngine.Advertisements {
    public enum ShowResult { Failed, Skipped, Finished }
}
