// Stands in for the rewarded-video ad service (Unity Ads): always ready, every video is watched to the end.
using System;
using UnityEngine.Advertisements;

public class VideoReward
{
    public static VideoReward Instance = new VideoReward();

    public bool IsReady()
    {
        return true;
    }

    /// <summary>Plays the video and reports it finished.</summary>
    public void Show(Action<ShowResult> onDone)
    {
        onDone(ShowResult.Finished);
    }
}
