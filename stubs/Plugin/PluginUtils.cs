// Stands in for the native plugin's utility settings (the "rate this app" choices), kept in PlayerPrefs.
using UnityEngine;

public class PluginUtils
{
    public static PluginUtils shared = new PluginUtils();

    /// <summary>A bool kept in PlayerPrefs under its key.</summary>
    public class PrefBool
    {
        string key;

        public PrefBool(string key)
        {
            this.key = key;
        }

        public bool val
        {
            get { return PlayerPrefs.GetInt(key, 0) != 0; }
            set { PlayerPrefs.SetInt(key, value ? 1 : 0); PlayerPrefs.Save(); }
        }
    }

    /// <summary>The player chose "never ask me to rate".</summary>
    public PrefBool ask4Rate_never = new PrefBool("ask4Rate_never");
}
