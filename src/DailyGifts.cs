/*
 * Builds a daily gift board from the GiftItem children, kept in hierarchy order. Reset either
 * draws a new random set of nbr_continuous gifts and saves it in Data.I.pref_daily_enabled, or
 * restores the saved set, then numbers the picked gifts and lets each item set itself up. Reset
 * runs on enable, on resume and from a PluginScript schedule set to the next midnight and then
 * once a day. Claiming saves the day and pick number, whose change handlers refresh the claim
 * buttons through fixClaim.
 */
using System.Collections.Generic;
using System;
using MUFC;
using UnityEngine;
using UnityEngine.UI;


public class DailyGifts : MonoBehaviour
{
    public GameObject prefab_giftsItem;
    public DateTime startDate = new DateTime(2018, 1, 1);

    private List<GiftItem> giftsList;

    //Limit number of continuous gift. After this number : random
    public int nbr_continuous = 9;
    PluginScript.Task task;

    public int nCols = 3;

    public GameObject claimButton;
    public GameObject noClaimButton;

    void sort(List<GiftItem> giftsList)
    {
        giftsList.Sort(
            delegate (GiftItem a, GiftItem b)
            {
                // Orders by sibling index so list positions match hierarchy order.
                return a.transform.GetSiblingIndex() - b.transform.GetSiblingIndex();
            }
        );
    }

    // Get amount of row if all icon are available
    public int nRows
    {
        get
        {
            // For example 9 gifts in 3 columns give 3 rows, while 10 would give 4.
            return Mathf.CeilToInt((float)nbr_continuous / (float)nCols);
        }
    }

    // Get number of days since start date
    public int Today
    {
        get
        {
            return (int)(DateTime.Now - startDate).TotalDays;
        }
    }

    // Get seconds remaining until beginning of the next day
    public int Tomorrow
    {
        get
        {
            DateTime tomorow = DateTime.Today.AddDays(1);
            // The 2 extra seconds put the scheduled Reset just past midnight; at 23:00:00 this
            // returns 3602.
            return (int)(tomorow - DateTime.Now).TotalSeconds + 2;
        }
    }

    // Day in seconds
    public int period
    {
        get
        {
            return 60 * 60 * 24;
        }
    }

    // Check if new day or if all continuous icons done
    public bool have_to_reset
    {
        get
        {
            // Reset when a day was skipped (a gap of 2 or more) or, from the next day on, when the
            // last continuous gift (pick nbr_continuous - 1) has been picked.
            return
            Today - Data.I.pref_last_day.val >= 2 ||
            Data.I.pref_last_pick.val < nbr_continuous - 1 == false && Today > Data.I.pref_last_day.val;
        }
    }

    private void OnDisable()
    {
        // Data.I may already be gone during teardown, so unsubscribing is skipped then.
        if (Data.I)
        {
            Data.I.pref_last_pick.onchange -= fixClaim;
            Data.I.pref_last_day.onchange -= fixClaim;
        }
        if (task != null && PluginScript.Instance)
        {
            PluginScript.Instance.CancelInvoke(task);
        }
    }

    public void fixClaim(int i)
    {
        bool have = CurrentItem != null;
        claimButton.SetActive(have);
        noClaimButton.SetActive(!have);
    }

    private void OnEnable()
    {
        Data.I.pref_last_pick.onchange += fixClaim;
        Data.I.pref_last_day.onchange += fixClaim;
        ResetReset();
    }

    private void OnApplicationPause(bool pause)
    {
        if (!pause)
            ResetReset();
    }

    // Init
    private void ResetReset()
    {
        Reset();
        if (task != null)
        {
            PluginScript.Instance.CancelInvoke(task);
        }
        // The first scheduled Reset fires at the next midnight and then every 86400 seconds; any
        // earlier schedule is cancelled above so only one runs.
        task = PluginScript.Instance.InvokeRepeating(Reset, Tomorrow, period);
    }

    //Reset daily rewards if new day or new rewards if needed
    private void Reset()
    {
        giftsList = new List<GiftItem>(gameObject.GetComponentsInChildren<GiftItem>(true));
        sort(giftsList);
        for (int i = 0; i < giftsList.Count; i++)
        {
            // pref_indice is the sibling position, and both branches index pref_daily_enabled by
            // that position.
            giftsList[i].pref_indice = i;
            giftsList[i].dg = this;
        }
        if (have_to_reset)
        {
            // After shuffling, the first nbr_continuous entries become the picked gifts, so the
            // board needs at least that many children.
            giftsList.shuffle();

            bool state;
            for (int i = 0; i < nbr_continuous; i++)
            {
                GiftItem gc = giftsList[i];

                state = true;

                Data.I.pref_daily_enabled[giftsList[i].pref_indice] = state;
                gc.picked = state;
            }
            for (int i = nbr_continuous; i < giftsList.Count; i++)
            {
                GiftItem gc = giftsList[i];

                state = false;

                Data.I.pref_daily_enabled[giftsList[i].pref_indice] = state;
                gc.picked = state;
            }
            // Restores hierarchy order so pickIndice follows the layout rather than the shuffle.
            sort(giftsList);

            // Saves the state as yesterday claimed with nothing picked: Today − last_day is 1 and
            // −1 is below nbr_continuous − 1, so have_to_reset stays false until a day is missed
            // or the last gift is claimed.
            Data.I.pref_last_day.val = Today - 1;
            Data.I.pref_last_pick.val = -1;
        }
        else
        {
            for (int i = 0; i < giftsList.Count; i++)
            {
                giftsList[i].picked = Data.I.pref_daily_enabled[i];
            }
        }
        List<GiftItem> filtered = giftsList.FindAll(x => x.picked);
        for (int i = 0; i < filtered.Count; i++)
        {
            // Picked gifts are numbered 0 to count − 1 in hierarchy order; Click_ClaimGift saves
            // this number and tracks it 1-based, so number 0 is reported as Day-01.
            filtered[i].pickIndice = i;
        }
        for (int i = 0; i < giftsList.Count; i++)
        {
            giftsList[i].init();
        }
        // fixClaim ignores its argument; it only takes one to match the onchange handlers.
        fixClaim(0);
    }

    // Get gift waiting to be received
    public GiftItem CurrentItem
    {
        get
        {
            return giftsList.Find(x => x.giftState == GiftItem.GiftType.Current);
        }
    }

    // Receive daily reward
    public void Click_ClaimGift()
    {
        GiftItem currentItem = CurrentItem;
        Debug.Log("currentItem = " + currentItem);
        if (currentItem == null)
        {
            return;
        }
        // Writing these prefs fires their onchange handlers, which call fixClaim to swap the
        // buttons.
        Data.I.pref_last_day.val = Today;
        Data.I.pref_last_pick.val = currentItem.pickIndice;

        RouletteShop.ItemType itemType = currentItem.itemConfig.itemType;
        int itemID = currentItem.itemConfig.itemID;
        int itemAmount = currentItem.itemConfig.itemAmount;

        MainMenu.I.giftsParam.DisplayAndGive(itemType, itemID, itemAmount);
        PluginScript.Instance.track("DailyGift/Claim/Day-" + (currentItem.pickIndice+1).ToString("D2"));
    }
}
