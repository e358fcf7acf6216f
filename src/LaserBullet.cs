using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Laser beams fired by the bullets of a set (enemy laser weapons). A beam leaves its bullet at a
/// spawn offset, in the bullet's aim turned by its angle. Its periode is cut into nHit cycles, each
/// charging for tempsCharge seconds then firing; the player's hitbox asks Touch.
/// </summary>
public class LaserBullet : MonoBehaviour {
    public Bullets b;

    public class Beam {
        public int bullet;
        public Vector2 spawn;
        public float angular;
        public float start;
        public int nHit;
        public float periode;
        public float tempsCharge;
        public float width;
        public bool firing;
        public Vector2 origin;
        public Vector2 direction;
    }

    public List<Beam> beams = new List<Beam>();
    bool linked;

    void Link() {
        if (linked) return;
        linked = true;
        if (!b) b = GetComponent<Bullets>();
        b.onRemoved += Removed;
    }

    void OnDestroy() {
        if (linked && b) b.onRemoved -= Removed;
    }

    /// <summary>Beams of a removed bullet stop; those of the moved one follow it.</summary>
    void Removed(int i, int last) {
        beams.RemoveAll(x => x.bullet == i);
        foreach (Beam x in beams) {
            if (x.bullet == last) x.bullet = i;
        }
    }

    public void StartLazer(int bulletIndex, int nHit, Vector2[] spawns, float[] angulars, float periode, float tempsCharge, float laserSize) {
        Link();
        for (int k = 0; k < angulars.Length; k++) {
            Beam x = new Beam();
            x.bullet = bulletIndex;
            x.spawn = spawns.Length == 0 ? Vector2.zero : spawns[k % spawns.Length];
            x.angular = angulars[k];
            x.start = b.papierAMusique.time;
            x.nHit = Mathf.Max(1, nHit);
            x.periode = periode;
            x.tempsCharge = tempsCharge;
            x.width = laserSize * b.bullets[bulletIndex].size;
            beams.Add(x);
            Place(x);
        }
    }

    void Place(Beam x) {
        Bullets.BulletData d = b.bullets[x.bullet];
        float aim = d.angular - Mathf.PI / 2 + x.angular;
        x.origin = d.center + new Vector2(x.spawn.x * b.rewidth, x.spawn.y);
        x.direction = new Vector2(Mathf.Cos(aim), Mathf.Sin(aim));
        float t = b.papierAMusique.time - x.start;
        float cycle = x.periode / x.nHit;
        x.firing = cycle > 0 && t % cycle >= x.tempsCharge;
    }

    void Update() {
        if (!linked) return;
        float time = b.papierAMusique.time;
        beams.RemoveAll(x => time - x.start >= x.periode);
        foreach (Beam x in beams) {
            Place(x);
        }
    }

    /// <summary>Whether a firing beam touches the circle (p, radius) in board space.</summary>
    public bool Touch(Vector2 p, float radius) {
        foreach (Beam x in beams) {
            if (!x.firing) continue;
            Vector2 d = p - x.origin;
            float along = Vector2.Dot(d, x.direction);
            if (along < 0) continue;
            float across = Mathf.Abs(d.x * x.direction.y - d.y * x.direction.x);
            if (across < x.width / 2 + radius) return true;
        }
        return false;
    }
}
