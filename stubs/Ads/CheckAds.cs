// Stands in for the ads plugin's banner helper component; the banners' shown state lives in PluginScript.listAds.
using UnityEngine;

public class CheckAds : MonoBehaviour
{
    /// <summary>The banner slot selected by SwitchPub or ShowPub.</summary>
    public int currentPub;

    /// <summary>Hides every banner once an in-app purchase was made.</summary>
    public void CheckPub()
    {
        if (Data.I.pref_inAppBuyed.val > 0)
            HidePub();
    }

    public void HidePub()
    {
        for (int i = 0; i < PluginScript.Instance.listAds.Count; i++)
            PluginScript.Instance.hidePub(i);
    }

    /// <summary>Shows banner slot, unless an in-app purchase was made.</summary>
    public void ShowPub(int slot)
    {
        currentPub = slot;
        if (Data.I.pref_inAppBuyed.val > 0)
        {
            HidePub();
            return;
        }
        PluginScript.Instance.listAds[slot].shown = true;
    }

    /// <summary>Selects banner slot; a banner already shown is replaced by it.</summary>
    public void SwitchPub(int slot)
    {
        bool shown = PluginScript.Instance.listAds[currentPub].shown;
        PluginScript.Instance.hidePub(currentPub);
        currentPub = slot;
        if (shown)
            ShowPub(slot);
    }
}
