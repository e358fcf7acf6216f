using UnityEngine;

/// <summary>
/// Straight movers for shots: each bullet goes along its direction (the velocity vector, turned by
/// a turn rate that itself changes), with the speed curve of its weapon, and spins its sprite.
/// Bullets that leave the board are removed. Damage and timed events of the weapon are handed to
/// the BulletDamageMover and BulletMoverEvent of the same object, when present.
/// </summary>
public class BulletMoverDirection : BulletMover {
    /// <summary>Velocity of each bullet (board units per second); AngleCorrecteur turns it.</summary>
    public Vector2[] directions;
    /// <summary>Menu background: the shots fly but collide with nothing.</summary>
    public bool demo;
    /// <summary>How far out of the board (plus the bullet size) a bullet goes before removal.</summary>
    public float margin = 0.1f;

    float[] spin, turn, turnSpeed, age;
    IBulletWeaponScriptable[] weapon;

    BulletDamageMover damages;
    BulletMoverEvent events;
    bool looked;

    protected override bool collides { get { return use_quadtree && !demo; } }

    protected override void Removed(int i, int last) {
        Bullets.MoveLast(directions, i, last);
        Bullets.MoveLast(spin, i, last);
        Bullets.MoveLast(turn, i, last);
        Bullets.MoveLast(turnSpeed, i, last);
        Bullets.MoveLast(age, i, last);
        Bullets.MoveLast(weapon, i, last);
    }

    /// <summary>
    /// Adds a shot: spriteAngle and angularSpeed are the sprite's rotation and spin, dirAngle the
    /// turn rate of the direction (radians per second) and dirAngleSpeed the change of that rate.
    /// w may be null (a bonus falling).
    /// </summary>
    public int AddBullet(int sprite, Vector2 velocity, Vector2 pos, float spriteAngle, float angularSpeed, float dirAngle, float dirAngleSpeed, IBulletWeaponScriptable w, int bonusLevel) {
        Link();
        int i = bullets.AddBullet(sprite, pos, spriteAngle, bonusLevel);
        bullets.Fit(ref directions);
        bullets.Fit(ref spin);
        bullets.Fit(ref turn);
        bullets.Fit(ref turnSpeed);
        bullets.Fit(ref age);
        bullets.Fit(ref weapon);
        directions[i] = velocity;
        spin[i] = angularSpeed;
        turn[i] = dirAngle;
        turnSpeed[i] = dirAngleSpeed;
        age[i] = 0;
        weapon[i] = w;
        if (!looked) {
            looked = true;
            damages = bullets.GetComponent<BulletDamageMover>();
            events = bullets.GetComponent<BulletMoverEvent>();
        }
        if (damages != null) damages.Set(i, w != null ? BulletDamageMover.Damage(w.damage, bonusLevel) : 0);
        if (events != null) events.Set(i, w, bonusLevel);
        return i;
    }

    void Update() {
        Avance(bullets.papierAMusique.deltaTime, margin);
    }

    /// <summary>Moves every bullet by dt seconds, removes those beyond the margin, then re-indexes.</summary>
    public void Avance(float dt, float margin) {
        Link();
        for (int i = bullets.count - 1; i >= 0; i--) {
            Bullets.BulletData d = bullets.bullets[i];
            age[i] += dt;
            float t = turn[i] * dt;
            if (t != 0) {
                float c = Mathf.Cos(t), s = Mathf.Sin(t);
                Vector2 v = directions[i];
                directions[i] = new Vector2(v.x * c - v.y * s, v.x * s + v.y * c);
                d.angular += t;
            }
            turn[i] += turnSpeed[i] * dt;
            d.angular += spin[i] * dt;
            d.center += directions[i] * (speedFactor(i) * dt);
            if (Outside(i, margin)) {
                bullets.remove(i);
            }
        }
        Refresh();
    }

    /// <summary>The weapon's speedVariation over timeToReachMax seconds, or 1.</summary>
    float speedFactor(int i) {
        IBulletWeaponScriptable w = weapon[i];
        if (w == null || w.timeToReachMax <= 0 || w.speedVariation == null || w.speedVariation.keys.Length == 0) return 1;
        return w.speedVariation.Evaluate(Mathf.Min(age[i] / w.timeToReachMax, 1));
    }

    /// <summary>Pushes bullet i by delta; it is removed if that takes it off the board.</summary>
    public void Move(int i, Vector2 delta) {
        bullets.bullets[i].center += delta;
        if (Outside(i, margin)) {
            bullets.remove(i);
        }
    }
}
