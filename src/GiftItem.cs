using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One daily-gift tile. Gifts enabled in this run (picked) are claimed in pickIndice order, one a
/// day: those up to pref_last_pick are claimed, the next one is current when today is not claimed
/// yet, the rest are future. Tiles not in the run are hidden.
/// </summary>
public class GiftItem : MonoBehaviour {

    public enum GiftType { Claimed, Current, Future, Disabled }

    public int pref_indice;
    public DailyGifts dg;
    public bool picked;
    public int pickIndice;
    public RouletteShop.ItemConfig itemConfig;

    public Image icon;
    public Text txt_amount;
    public Text txt_day;
    public GameObject go_claimed;
    public GameObject go_current;
    public GameObject go_future;

    public GiftType giftState {
        get {
            if (!picked)
                return GiftType.Disabled;
            int last = Data.I.pref_last_pick.val;
            if (pickIndice <= last)
                return GiftType.Claimed;
            if (pickIndice == last + 1 && dg.Today > Data.I.pref_last_day.val)
                return GiftType.Current;
            return GiftType.Future;
        }
    }

    void OnEnable() {
        Data.I.pref_last_pick.onchange += Refresh;
        Data.I.pref_last_day.onchange += Refresh;
    }

    void OnDisable() {
        if (Data.I) {
            Data.I.pref_last_pick.onchange -= Refresh;
            Data.I.pref_last_day.onchange -= Refresh;
        }
    }

    void Refresh(int _) {
        if (dg != null)
            init();
    }

    public void init() {
        gameObject.SetActive(picked);
        if (!picked)
            return;
        icon.sprite = Data.I.Lib.Get(itemConfig.itemType, itemConfig.itemID);
        txt_amount.text = itemConfig.itemAmount.ToString();
        txt_day.text = (pickIndice + 1).ToString();
        GiftType state = giftState;
        go_claimed.SetActive(state == GiftType.Claimed);
        go_current.SetActive(state == GiftType.Current);
        go_future.SetActive(state == GiftType.Future);
    }
}
