using UnityEngine;

public static class Utils {
    /// <summary>
    /// "HH:MM:SS" of a number of seconds.
    /// </summary>
    public static string ToTimeHHMMSS(float seconds) {
        int t = (int)seconds;
        return string.Format("{0:00}:{1:00}:{2:00}", t / 3600, t / 60 % 60, t % 60);
    }

    /// <summary>
    /// "MM:SS.mmm".
    /// </summary>
    public static string ToTimeMMSSmmm(int min, int sec, int ms) {
        return string.Format("{0:00}:{1:00}.{2:000}", min, sec, ms);
    }

    /// <summary>
    /// A screen whose short side is at least 600 dp, Android's tablet threshold.
    /// </summary>
    public static bool isTablet {
        get { return Mathf.Min(Screen.width, Screen.height) * 160f / PluginScript.Instance.dpi() >= 600f; }
    }
}
