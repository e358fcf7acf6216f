/*
 * Applies blade damage. For each blade in toKill, it queries every listed mover's spatial index
 * around the blade and damages each enemy the blade touches. The blade is never removed, and one
 * blade can hit several enemies every frame. A blade uses a polygon collider from
 * ConfigIngame.I.BladesColliders when one exists for its sprite index, and a circle otherwise.
 */
using UnityEngine;
using System.Collections.Generic;

public class KillerBlade : MonoBehaviour {
    public BulletMover toKill;
    public BulletDamageMover toKillDamage;
    public List<BulletMover> toDie;
    int[] tab;
    void Update() {
        for (int i = 0; i < toDie.Count; i++) {
            MakeThemDie(toDie[i]);
        }
    }

    void MakeThemDie(BulletMover toDie) {
        if (tab == null) {
            tab = new int[0x800];
        }
        var rectKilled = toKill.globalBoundingBox;
        var rectToDie = toDie.globalBoundingBox;
        // Smaller padding than Killer's 0.3, used both for the bounding-box test and for each
        // blade's query box.
        float k = 0.1f;
        rectKilled = new Rect(rectKilled.x - k, rectKilled.y - k, rectKilled.width + k * 2, rectKilled.height + k * 2);
        rectToDie = new Rect(rectToDie.x - k, rectToDie.y - k, rectToDie.width + k * 2, rectToDie.height + k * 2);

        if (rectToDie.Overlaps(rectKilled)) {
            if (toKill.bullets.bullets == null || toDie.bullets.bullets == null) {
                return;
            }
            for (int ii = toKill.bullets.count - 1; ii >= 0; ii--) {
                Bullets.BulletData kill = toKill.bullets.bullets[ii];
                // The blade radius is the raw size; enemy radii below are scaled by sprite
                // contentSize.
                float sizeKill = kill.size;

                var circleLocalBounds = new Rect(kill.center - (sizeKill + k) * (Vector2.one), (k + sizeKill) * (Vector2.one) * 2);
                int fcount;
                toDie.q.find(circleLocalBounds, tab, out fcount);
                System.Array.Sort(tab, 0, fcount, RecComparer.instance);
                for (int i = 0; i < fcount; i++) {
                    int l = tab[i];
                    Bullets.BulletData die = toDie.bullets.bullets[l];
                    BulletSprite toDieSprite = toDie.bullets.s[die.sprite];

                    float sizeToDie = toDieSprite.contentSize * die.size;
                    if (hit(toDie, die, sizeToDie, kill, sizeKill)) {
                        // The damage index is ii, the blade's slot in toKill, matching
                        // toKillDamage.damage.
                        toDie.HasBeenHit(l, toKillDamage.damage[ii], BulletMoverInfo.HitStatus.Hit);
                    }
                }
            }
        }
    }

    bool killerCircleCollider(Bullets.BulletData kill) {
        // Falls back to a circle when the sprite index is past the collider array or the entry has
        // no polygon.
        return kill.sprite >= ConfigIngame.I.BladesColliders.Length || ConfigIngame.I.BladesColliders[kill.sprite].polyCol == null;
    }
    bool hit(BulletMover toDie, Bullets.BulletData die, float sizeDie, Bullets.BulletData kill, float sizeKill) {
        if (killerCircleCollider(kill)) {
            return toKill.bullets.hit(die.center, sizeDie, kill.center, sizeKill);
        } else {
            // The collider measures from the enemy centre to the blade shape placed at the blade's
            // centre, angle and size. It hits when that distance is within the enemy radius.
            float dist = ConfigIngame.I.BladesColliders[kill.sprite].DistanceTo(kill.center, kill.angular, sizeKill, die.center);
            return dist <= sizeDie;
        }
    }
    void OnDrawGizmos() {
        for (int l = toKill.bullets.count - 1; l >= 0; l--) {
            var spritegr = ConfigIngame.I.BladesColliders[toKill.bullets.bullets[l].sprite];
            Bullets.BulletData d = toKill.bullets.bullets[l];

            for (int i = 0; i < spritegr.pathes.Count; i++) {

                // Draws segments between consecutive triangle indices, wrapping from the last back
                // to the first, after scaling and rotating like the blade.
                for (int j = spritegr.pathes[i].triangles.Length, _k = 0; _k < j; _k++) {
                    var p1 = spritegr.pathes[i].p[spritegr.pathes[i].triangles[_k]] * d.size;
                    var p2 = spritegr.pathes[i].p[spritegr.pathes[i].triangles[(_k + 1) % j]] * d.size;
                    p1 = Rotate(p1, d.angular);
                    p2 = Rotate(p2, d.angular);
                    toKill.bullets.DrawGizmosLine(d.center, p1, p2);
                }


            }
        }

    }
    /// <summary>
    /// Rotates counter-clockwise by angular radians. For example, (1, 0) rotated by π/2 gives (0,
    /// 1).
    /// </summary>
    public static Vector2 Rotate(Vector2 p, float angular) {
        float ca = Mathf.Cos(angular);
        float sa = Mathf.Sin(angular);
        return new Vector2(p.x * ca - p.y * sa, p.x * sa + p.y * ca);
    }
}
