// Stands in for the shared analytics library: every event is recorded in Events instead of being sent.
using System.Collections.Generic;

public static class CommonAnalytics
{
    /// <summary>Every event sent, as "Name" or "Name/track", in order.</summary>
    public static List<string> Events = new List<string>();

    static void Track(string name, string track)
    {
        Events.Add(name + "/" + track);
    }

    /// <summary>The level part of a track path, e.g. "Normal/1-2".</summary>
    public static string GetLevelTrack(ModePackLevel level)
    {
        return level.mode + "/" + level.pack + "-" + level.level;
    }

    public static void TrackNewGame(ModePackLevel level) { Track("NewGame", GetLevelTrack(level)); }
    public static void TrackGameOver(ModePackLevel level) { Track("GameOver", GetLevelTrack(level)); }
    public static void TrackPause(ModePackLevel level) { Track("Pause", GetLevelTrack(level)); }
    public static void TrackPauseResume(ModePackLevel level) { Track("PauseResume", GetLevelTrack(level)); }
    public static void TrackPauseRetry(ModePackLevel level) { Track("PauseRetry", GetLevelTrack(level)); }
    public static void TrackPauseHome(ModePackLevel level) { Track("PauseHome", GetLevelTrack(level)); }
    public static void TrackGameOverRetry(ModePackLevel level) { Track("GameOverRetry", GetLevelTrack(level)); }
    public static void TrackGameOverHome(ModePackLevel level) { Track("GameOverHome", GetLevelTrack(level)); }
    public static void TrackGoodJobRetry(ModePackLevel level) { Track("GoodJobRetry", GetLevelTrack(level)); }
    public static void TrackGoodJobHome(ModePackLevel level) { Track("GoodJobHome", GetLevelTrack(level)); }
    public static void TrackGoodJobNext(ModePackLevel level) { Track("GoodJobNext", GetLevelTrack(level)); }

    public static void TrackPauseSoundOn() { Events.Add("PauseSoundOn"); }
    public static void TrackPauseSoundOff() { Events.Add("PauseSoundOff"); }
    public static void TrackQuitYes() { Events.Add("QuitYes"); }
    public static void TrackQuitNo() { Events.Add("QuitNo"); }

    public static void TrackUnityAdsFailed(string track) { Track("UnityAdsFailed", track); }
    public static void TrackUnityAdsSkipped(string track) { Track("UnityAdsSkipped", track); }
    public static void TrackUnityAdsReward(string track) { Track("UnityAdsReward", track); }

    public static void TrackTryBuy(string track) { Track("TryBuy", track); }
    public static void TrackBuyFail(string track) { Track("BuyFail", track); }
    public static void TrackBuyOk(string track) { Track("BuyOk", track); }
}
