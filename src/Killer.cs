/*
 * Each frame it tests the bullets of toKill against every enemy mover listed in
 * ConfigIngame.I.all_ennemys_config. Padded bounding boxes give a coarse reject, a spatial query
 * on toKill finds candidates per enemy, and a circle test confirms the hit. On a hit the enemy
 * takes that bullet's damage, and either the weapon override callback or the current weapon's
 * sound runs. When diekiller is set, the bullet also drives impact particles, notifies explosive
 * and is removed. An enemy takes at most one bullet per frame from this component.
 */
using UnityEngine;
using System.Collections.Generic;

public class Killer : MonoBehaviour {
    public BulletMover toKill;
    public List<ConfigIngame.BulletSEnnemyConfig> toDie { get { return ConfigIngame.I ? ConfigIngame.I.all_ennemys_config : null; } }
    public BulletDamageMover toKillDamage;
    public bool diekiller;
    int[] tab;
    public explosivesBullet explosive;
    void Update() {
        for (int i = 0; i < toDie.Count; i++) {
            MakeThemDie(toDie[i].bm, toDie[i].bl);
        }
    }

    void MakeThemDie(BulletMover toDie, BulletLife toDieLife) {
        if (tab == null) {
            // Scratch buffer of 0x800 entries for query results. It is allocated once and reused.
            tab = new int[0x800];
        }

        var rectKilled = toKill.globalBoundingBox;
        var rectToDie = toDie.globalBoundingBox;
        // Both boxes are padded by k on every side before the overlap test, and the same k pads
        // each enemy's query box.
        float k = 0.3f;
        rectKilled = new Rect(rectKilled.x - k, rectKilled.y - k, rectKilled.width + k * 2, rectKilled.height + k * 2);
        rectToDie = new Rect(rectToDie.x - k, rectToDie.y - k, rectToDie.width + k * 2, rectToDie.height + k * 2);

        if (rectToDie.Overlaps(rectKilled)) {

            if (toKill.bullets.bullets == null || toDie.bullets.bullets == null) {
                return;
            }

            for (int l = toDie.bullets.count - 1; l >= 0; l--) {
                Bullets.BulletData die = toDie.bullets.bullets[l];
                BulletSprite toDieSprite = toDie.bullets.s[die.sprite];

                float sizeToDie = toDieSprite.contentSize * die.size;
                // Skips an enemy whose circle lies entirely outside the 0 to 1 range on either
                // axis.
                if (die.center.x < -sizeToDie || die.center.y < -sizeToDie || die.center.x > 1f + sizeToDie || die.center.y > 1f + sizeToDie) {
                    continue;
                }
                var circleLocalBounds = new Rect(die.center - (sizeToDie + k) * (Vector2.one), (k + sizeToDie) * (Vector2.one) * 2);
                int fcount;
                toKill.q.find(circleLocalBounds, tab, out fcount);
                // Candidates are sorted with RecComparer, so when several bullets overlap, the
                // comparer's order picks the one that hits.
                System.Array.Sort(tab, 0, fcount, RecComparer.instance);
                for (int i = 0; i < fcount; i++) {
                    int nxt = tab[i];
                    Bullets.BulletData kill = toKill.bullets.bullets[nxt];
                    float sizeKill = toKill.bullets.s[kill.sprite].contentSize * kill.size;
                    if (hit(die, sizeToDie, toKill.bullets.bullets[nxt], sizeKill)) {
                        var status = toDie.HasBeenHit(l, toKillDamage.damage[nxt], BulletMoverInfo.HitStatus.Hit);
                        // If HasBeenHit reports no touch, the search for this enemy stops with no
                        // sound, particles or removal.
                        if (!BulletMoverInfo.satouch(status)) {
                            break;
                        }
                        if (GlobalWeapons.I.overrideWeapon) {
                            GlobalWeapons.I.OnWeaponHit();
                        } else {
                            int weaponID = Player.Current.currentWeaponID;
                            var clip = GameLib.I.l_weapons[weaponID].sound;
                            if (clip != null && GameLib.I.l_weapons[weaponID].playSound) {
                                SoundEventManager.I.PlayLocked(clip);
                            }
                        }
                        if (diekiller) {
                            // particles here
                            if(ConfigIngame.I.impactFX != null && Player.Current.currentWeapon >= 0)
                            {
                                Color32 clr = toKill.bullets.bullets[nxt].color;
                                for (int i1 = 0; i1 < ConfigIngame.I.impactFX.emitersGRP.Length; i1++)
                                {
                                    for (int i2 = 0; i2 < ConfigIngame.I.impactFX.emitersGRP[i1].parts.Length; i2++)
                                    {
                                        ConfigIngame.I.impactFX.emitersGRP[i1].parts[i2].pt1.color = clr;
                                        ConfigIngame.I.impactFX.emitersGRP[i1].parts[i2].pt2.color = clr;
                                        ConfigIngame.I.impactFX.emitersGRP[i1].parts[i2].pt3.color = clr;
                                    }
                                }
                                toDieLife.HasBeenHitImpact(l);
                                ConfigIngame.I.impactFX.Emit(ConfigIngame.I.particules_impact, toKill.bullets.bullets[nxt].center);
                            }
                            if (explosive)
                            {
                                // Interception runs before remove, while nxt still refers to this
                                // bullet.
                                explosive.interception(nxt);
                            }
                            toKill.bullets.remove(nxt);
                        }
                        // Only the first confirming bullet counts for this enemy this frame.
                        break;
                    }
                }
            }
        }
    }
    bool hit(Bullets.BulletData die, float sizeDie, Bullets.BulletData kill, float sizeKill) {
        return toKill.bullets.hit(die.center, sizeDie, kill.center, sizeKill);
    }
    void OnDrawGizmos() {
        for (int l = toKill.bullets.count - 1; l >= 0; l--) {
            HitBox(toKill.bullets.bullets[l], toKill.bullets);
        }
        for (int l = toDie.Count - 1; l >= 0; l--) {
            for (int j = toDie[l].bm.bullets.count - 1; j >= 0; j--) {
                HitBox(toDie[l].bm.bullets.bullets[j], toDie[l].bm.bullets);
            }
        }
    }
    void HitBox(Bullets.BulletData b, Bullets bullets) {
        float size = bullets.s[b.sprite].contentSize * b.size;
        toKill.bullets.DrawGizmosCircle(b.center, size);
    }
    /// <summary>
    /// Unit vector at fraction i/n of a full turn. For example, i = 1 and n = 4 gives (0, 1) up to
    /// rounding.
    /// </summary>
    public static Vector2 angular(int i, int n) {
        float f = Mathf.PI * 2 * i / n;
        return new Vector2(Mathf.Cos(f), Mathf.Sin(f));
    }
}
