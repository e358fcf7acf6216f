using UnityEngine;

/// <summary>
/// Timed event data of each shot of a set, filled from its weapon by BulletMoverDirection.AddBullet
/// and run by explosivesBullet: after eventTime ticks the shot fires eventWeapon, triggers the
/// active item launchActif (-1 for none) or destroys itself.
/// </summary>
public class BulletMoverEvent : MonoBehaviour {
    public Bullets b;
    public int[] launchActif;
    public int[] eventTime;
    public IBulletWeaponScriptable[] eventWeapon;
    public int[] cntEvent;
    public int[] bonusLevel;
    public bool[] eventDestroy;
    bool linked;

    void Awake() {
        if (!b) b = GetComponent<Bullets>();
    }

    void Link() {
        if (linked) return;
        linked = true;
        if (!b) b = GetComponent<Bullets>();
        b.onRemoved += Removed;
    }

    void OnDestroy() {
        if (linked && b) b.onRemoved -= Removed;
    }

    void Removed(int i, int last) {
        Bullets.MoveLast(launchActif, i, last);
        Bullets.MoveLast(eventTime, i, last);
        Bullets.MoveLast(eventWeapon, i, last);
        Bullets.MoveLast(cntEvent, i, last);
        Bullets.MoveLast(bonusLevel, i, last);
        Bullets.MoveLast(eventDestroy, i, last);
    }

    public void Set(int i, IBulletWeaponScriptable w, int level) {
        Link();
        b.Fit(ref launchActif);
        b.Fit(ref eventTime);
        b.Fit(ref eventWeapon);
        b.Fit(ref cntEvent);
        b.Fit(ref bonusLevel);
        b.Fit(ref eventDestroy);
        launchActif[i] = w != null ? w.launchActif : -1;
        eventTime[i] = w != null ? w.eventTime : 0;
        eventWeapon[i] = w != null ? w.eventWeapon : null;
        cntEvent[i] = 0;
        bonusLevel[i] = level;
        eventDestroy[i] = w != null && w.eventDestroy;
    }
}
