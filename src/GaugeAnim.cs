using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Animates a card gauge "n/m" (m = cards needed for the next tier). With save the cards are still
/// to be credited (PopupReward credits them when its delay ends), so the gauge counts up from
/// currentCount; without save the caller has already added them, so currentCount includes them and
/// the gauge counts up to it.
/// </summary>
public class GaugeAnim : MonoBehaviour {
    public float duration = 0.8f;

    IEnumerator anim;
    Slider gauge;
    Text label;
    Data.WeaponType type;
    int itemID, to;

    public bool inAnim {
        get { return anim != null; }
    }

    /// <summary>extra: seconds to wait before counting, e.g. while a popup opens.</summary>
    public void IncrementGauge(Slider gauge, Text label, Data.WeaponType type, int itemID, int currentCount, int added, bool save, int extra = 0) {
        StopAnim();
        int from = save ? currentCount : currentCount - added;
        this.gauge = gauge;
        this.label = label;
        this.type = type;
        this.itemID = itemID;
        to = from + added;
        Show(from);
        StartCoroutine(anim = Count(from, extra));
    }

    public void StopAnim() {
        if (anim == null)
            return;
        StopCoroutine(anim);
        anim = null;
        Show(to);
    }

    void Show(int count) {
        if (Data.GetItemTiers(type, itemID) >= Data.maxTransfoItem) {
            label.text = "MAX";
            gauge.value = 1f;
            return;
        }
        int needed = Data.NbCardsRequired(type, itemID);
        label.text = count + "/" + needed;
        gauge.value = (float)count / (float)needed;
    }

    IEnumerator Count(int from, float delay) {
        if (delay > 0)
            yield return new WaitForSeconds(delay);
        float t = 0;
        while (t < 1) {
            t = Mathf.Clamp01(t + Time.deltaTime / duration);
            Show(Mathf.RoundToInt(Mathf.Lerp(from, to, t)));
            yield return null;
        }
        anim = null;
    }
}
