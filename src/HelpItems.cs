/*
 * Runs the in-game shop for three help items: index 0 adds ammo to the current weapon, index 1
 * switches on a shield object, and index 2 starts the rotating ball shield. A purchase first
 * spends free stock from Data.I.pref_consommables. Without free stock, item 0 costs coins at a
 * price that rises with each use, and items 1 and 2 need a finished reward video. The per-item use
 * counts are static, so every instance shares them and they persist until Reset clears them.
 * UpdateStates redraws counters, prices and button states from those counts, and AddItem applies a
 * granted item and updates the same widgets.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public static class GameObjectExtensions
{
    /// <summary>
    /// Depth-first search that checks the object itself before its children. It returns the first
    /// match in that order, or null when no object in the subtree has the name.
    /// </summary>
    public static GameObject child(this GameObject go, string name)
    {
        if (go.name == name)
            return go;
        for (int i = 0; i < go.transform.childCount; i++)
        {
            GameObject ga = child(go.transform.GetChild(i).gameObject, name);
            if (ga != null)
                return ga;
        }
        return null;
    }
}

public class HelpItems : MonoBehaviour
{

    /// <summary>
    /// The widget arrays below are indexed by item id, the same index used by the use counters and
    /// pref_consommables.
    /// </summary>
    public GameObject[] go_pastille;
    public Text[] txt_nbActivates;
    public Text[] txt_free;
    public GameObject[] go_video;
    public AdvancedButton[] advBtns;

    /// <summary>
    /// Uses made during the current game. Being static, they are shared by all HelpItems and stay
    /// until Reset.
    /// </summary>
    public static int nbActiveUsed = 0;
    public static int nbShieldUsed = 0;
    public static int nbProtectBallUsed = 0;

    public GameObject[] items;

    /// <summary>
    /// Coin price of item 0 by how many have already been used: the first buy costs 1000, the
    /// second 3000, the third 6000.
    /// </summary>
    private int[] activePrice = { 1000, 3000, 6000 };

    /// <summary>
    /// Caps on uses per game; a button becomes non-interactable once its counter reaches its cap.
    /// </summary>
    private int maxActive = 3;
    private int maxShield = 1;
    private int maxProtectBall = 1;

    /// <summary>
    /// Clears all use counters and hides every item object, skipping null slots in items.
    /// </summary>
    public void Reset() {
        nbActiveUsed = 0;
        nbShieldUsed = 0;
        nbProtectBallUsed = 0;
        for (int i = 0; i < items.Length; ++i)
        {
            if (items[i] != null)
                items[i].SetActive(false);
        }
    }

    /// <summary>
    /// Item 0's button depends on affordability, so it is refreshed whenever the coin balance
    /// changes.
    /// </summary>
    void OnEnable () {
        Data.I.pref_coins.onchange += UpdateFirstBtn;
    }
    void OnDisable () {
        // The unsubscribe is guarded in case Data.I no longer exists when this object is disabled.
        if (Data.I) {
            Data.I.pref_coins.onchange -= UpdateFirstBtn;
        }
    }

    /// <summary>
    /// True while the player still holds free stock of item id.
    /// </summary>
    private bool haveFreeConso(int id) {
        return Data.I.pref_consommables[id] > 0;
    }

    /// <summary>
    /// The coin value is ignored. Only item 0 is redrawn, because UpdateStates(0) stops after index
    /// 0.
    /// </summary>
    void UpdateFirstBtn(int value = 0)
    {
        UpdateStates (0);
    }

    /// <summary>
    /// Redraws items 0 through skip, and the default -1 means every item. Example: skip 1 refreshes
    /// items 0 and 1, then breaks at i = 2.
    /// </summary>
    public void UpdateStates(int skip = -1)
    {
        if (skip == -1)
            skip = Data.nbConso;
        for(int i = 0; i < Data.nbConso; ++i)
        {
            if (i > skip)
                break;

            // Index 0 reads the active-weapon counters, 1 the shield, and any other index the
            // protect ball.
            int currentNb = i == 0 ? nbActiveUsed : (i == 1 ? nbShieldUsed : nbProtectBallUsed);
            int maxNb = i == 0 ? maxActive : (i == 1 ? maxShield : maxProtectBall);

            // The badge shows once the item has been used at least once this game.
            go_pastille[i].SetActive(currentNb > 0);

            advBtns[i].interactable = currentNb < maxNb;
            txt_nbActivates[i].text = currentNb.ToString();

            // Free stock takes priority. The label shows the translated free text plus the
            // remaining count in brackets, and the video icon is hidden.
            if (haveFreeConso(i))
            {
                txt_free[i].text = TextManager.translate ["res_free2"] + " [" + Data.I.pref_consommables[i] + "]";
                txt_free[i].gameObject.SetActive (true);
                go_video [i].SetActive (false);
            }
            else
            {
                go_video [i].SetActive (true);
                if (i == 0)
                {
                    txt_free[i].gameObject.SetActive (true);
                    if (!haveFreeConso(i))
                    {
                        // The price index is clamped to the last entry once the cap is reached.
                        // With maxActive 3, one use shows 3000 and three uses show 6000.
                        txt_free[i].text = activePrice[(currentNb >= maxNb) ? maxNb - 1 : currentNb].ToString ();
                        // The label's right edge is pinned to the middle of its parent and the
                        // text is right-aligned.
                        txt_free[i].rectTransform.anchorMax = new Vector2(0.5f, 1.0f);
                        txt_free[i].alignment = TextAnchor.MiddleRight;
                        txt_free[i].rectTransform.offsetMax = new Vector2(0.0f, txt_free[i].rectTransform.offsetMax.y);
                        // The button needs both a remaining use and enough coins for that clamped
                        // price.
                        advBtns[i].interactable = currentNb < maxNb && (Data.I.pref_coins.val >= activePrice [(currentNb >= maxNb) ? maxNb - 1 : currentNb]);
                    }
                    else
                    {
                        txt_free[i].rectTransform.anchorMax = new Vector2(0.0f, 1.0f);
                        txt_free[i].alignment = TextAnchor.MiddleCenter;
                        txt_free[i].rectTransform.offsetMax = new Vector2(0.0f, txt_free[i].rectTransform.offsetMax.y);
                    }
                }
                else
                {
                    txt_free[i].gameObject.SetActive (false);
                    // Items 1 and 2 are paid with a reward video, so the button is live only when
                    // a video is ready and the item is under its cap.
                    advBtns [i].interactable = VideoReward.Instance.IsReady () && (i == 1 ? nbShieldUsed < maxShield : nbProtectBallUsed < maxProtectBall);
                }
            }
        }
    }

    /// <summary>
    /// Feedback when item 0 can't be bought: the already-picked message if the cap is hit,
    /// otherwise the not-enough message with %1s replaced by the lower-cased coins word. Ids 1 and
    /// 2 always get the not-enough message.
    /// </summary>
    public void Click_NotEnoughCrystals(int id)
    {
        bool already = false;
        switch(id)
        {
        case 0:
            if (nbActiveUsed >= maxActive)
                already = true;
            break;
        case 1:
            break;
        case 2:
            break;
        }
        if (already)
            Menu.Instance.topUI.helpButton.ClickHelp (TextManager.translate ["res_daily_aleradypicked"]);
        else
            Menu.Instance.topUI.helpButton.ClickHelp (TextManager.translate ["res_not_enough"].Replace ("%1s", TextManager.translate ["res_coins"].ToLower ()));
    }

    /// <summary>
    /// Ids 1 and 2 report the already-picked message when at their cap, otherwise the no-video
    /// message; id 0 always gets the no-video message.
    /// </summary>
    public void Click_NoVideo(int id)
    {
        bool already = false;
        switch(id)
        {
        case 0:
            break;
        case 1:
            if (nbShieldUsed >= maxShield)
                already = true;
            break;
        case 2:
            if (nbProtectBallUsed >= maxProtectBall)
                already = true;
            break;
        }
        if (already)
            Menu.Instance.topUI.helpButton.ClickHelp (TextManager.translate ["res_daily_aleradypicked"]);
        else
            Menu.Instance.topUI.helpButton.ClickHelp (TextManager.translate ["res_UnityAds_novideoavaible"]);
    }

    /// <summary>
    /// Spends one free stock if there is any; otherwise it charges activePrice at the current use
    /// count, deducting the coins before AddItem. Item 0 is redrawn at the end either way, so price
    /// and interactivity follow the new state.
    /// </summary>
    public void AddActiveWeapon()
    {
        if (haveFreeConso (0))
        {
			PluginScript.Instance.track("AddActiveWeapon/"+CommonAnalytics.GetLevelTrack(LevelSelector.levelInfo)+"/Free");
            Data.I.pref_consommables [0]--;
            AddItem (0);
        }
        else
        {
            int price = activePrice [nbActiveUsed];
            if (Data.I.pref_coins.val >= price)
            {
				PluginScript.Instance.track("AddActiveWeapon/"+CommonAnalytics.GetLevelTrack(LevelSelector.levelInfo)+"/Coins");				
                Data.I.pref_coins.val -= price;            
                AddItem (0);
            }
            else
            {
                Click_NotEnoughCrystals (0);
            }
        }
        UpdateFirstBtn ();
    }

    /// <summary>
    /// Free stock is used at once. Otherwise a reward video is requested and the shield is granted
    /// only in CB_VideoAddShield; if no video is ready, the no-video message is shown.
    /// </summary>
    public void AddShield()
    {
        if (haveFreeConso (1))
        {
			PluginScript.Instance.track("AddShield/"+CommonAnalytics.GetLevelTrack(LevelSelector.levelInfo)+"/Free");
            Data.I.pref_consommables [1]--;
            AddItem (1);
        }
        else
        {
            if (VideoReward.Instance.IsReady ())
                VideoReward.Instance.Show(CB_VideoAddShield);
            else
                Click_NoVideo (1);
			PluginScript.Instance.track("AddShield/"+CommonAnalytics.GetLevelTrack(LevelSelector.levelInfo)+"/Video");
        }
    }

    /// <summary>
    /// Only a finished video grants the shield. A failed or skipped video shows the no-video
    /// feedback, and each outcome is tracked separately.
    /// </summary>
    public void CB_VideoAddShield(ShowResult result)
    {
        switch (result)
        {
        case ShowResult.Failed:
            Click_NoVideo (1);
            CommonAnalytics.TrackUnityAdsFailed ("AddShield");
            break;
        case ShowResult.Skipped:
            Click_NoVideo (1);
            CommonAnalytics.TrackUnityAdsSkipped ("AddShield");            
            break;
        case ShowResult.Finished:
            CommonAnalytics.TrackUnityAdsReward ("AddShield");
            AddItem (1);
            break;
        }
    }

    /// <summary>
    /// Same flow as AddShield for the protect ball, tracked under the AddRotatingShield name.
    /// </summary>
    public void AddProtectBall()
    {
        if (haveFreeConso (2))
        {
			PluginScript.Instance.track("AddRotatingShield/"+CommonAnalytics.GetLevelTrack(LevelSelector.levelInfo)+"/Free");
            Data.I.pref_consommables [2]--;
            AddItem (2);
        }
        else
        {
            if (VideoReward.Instance.IsReady ())
                VideoReward.Instance.Show(CB_VideoAddProtectBall);
            else
                Click_NoVideo (2);
			PluginScript.Instance.track("AddRotatingShield/"+CommonAnalytics.GetLevelTrack(LevelSelector.levelInfo)+"/Video");
        }
    }

    /// <summary>
    /// Grants the protect ball only when the video finished.
    /// </summary>
    public void CB_VideoAddProtectBall(ShowResult result)
    {
        switch (result)
        {
        case ShowResult.Failed:
            Click_NoVideo (2);
            CommonAnalytics.TrackUnityAdsFailed ("AddRotatingShield");
            break;
        case ShowResult.Skipped:
            Click_NoVideo (2);
            CommonAnalytics.TrackUnityAdsSkipped ("AddRotatingShield");            
            break;
        case ShowResult.Finished:
            CommonAnalytics.TrackUnityAdsReward ("AddRotatingShield");                        
            AddItem (2);
            break;
        }
    }

    /// <summary>
    /// Applies a granted item. It bumps the quest counter for that item, refreshes the free label,
    /// increments the use counter and disables the button once the cap is reached.
    /// </summary>
    private void AddItem(int id)
    {
        Data.I.pref_quests_help_item[id]++;
        if (haveFreeConso(id))
            txt_free[id].text = TextManager.translate["res_free2"] + " [" + Data.I.pref_consommables[id] + "]";
        switch(id)
        {
            case 0:
                nbActiveUsed++;
                advBtns[id].interactable = nbActiveUsed < maxActive;
                txt_nbActivates[id].text = nbActiveUsed.ToString();
                if (!haveFreeConso(id))
                {
                    // Shows the price of the next purchase: 3000 after the first use. After the
                    // third use the index is clamped to 2, so 6000 stays shown on the disabled
                    // button.
                    txt_free[id].text = activePrice[(nbActiveUsed >= maxActive) ? maxActive - 1 : nbActiveUsed].ToString ();
                    txt_free[id].rectTransform.anchorMax = new Vector2(0.5f, 1.0f);
                    txt_free[id].alignment = TextAnchor.MiddleRight;
                    txt_free[id].rectTransform.offsetMax = new Vector2(0.0f, txt_free[id].rectTransform.offsetMax.y);
                }
                else
                {

                    txt_free[id].rectTransform.anchorMax = new Vector2(0.0f, 1.0f);
                    txt_free[id].alignment = TextAnchor.MiddleCenter;
                    txt_free[id].rectTransform.offsetMax = new Vector2(0.0f, txt_free[id].rectTransform.offsetMax.y);
                }
                // Item 0 grants one extra ammo to the currently selected global weapon.
                GlobalWeapons.I.current.ammo++;
            break;
        case 1:
                nbShieldUsed++;
                advBtns[id].interactable = nbShieldUsed < maxShield;
                txt_nbActivates[id].text = nbShieldUsed.ToString();
                // The shield is the existing object in items[1], switched on here and hidden again
                // by Reset.
                items[id].SetActive(true);
            break;
        case 2:
                nbProtectBallUsed++;
                advBtns[id].interactable = nbProtectBallUsed < maxProtectBall;
                txt_nbActivates[id].text = nbProtectBallUsed.ToString();
                GlobalWeapons.I.BallShield.StartShield();
            break;
        }
        // The badge appears after the first use.
        if (!go_pastille[id].activeSelf)
            go_pastille[id].SetActive(true);
    }
    
}
