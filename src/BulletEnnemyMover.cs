using UnityEngine;

/// <summary>
/// Moves the enemies of curve waves through their phases. In a phase an enemy follows the phase
/// curve at its speed (plus its wave offset and its place on the formation circle), turns as the
/// phase says, and fires the phase weapon on the beat; after trip_duration ticks it takes the next
/// phase (blending from where it was over timeTransition seconds), and after the last it leaves
/// the set. An enemy's sprite faces down at angle 0, so it aims at angular - π/2.
/// </summary>
public class BulletEnnemyMover : BulletMover {

    /// <summary>How an enemy (or a part) aims: along its own facing, or at the player.</summary>
    public enum Direction { Relative, ToPlayer }

    IEnnemyWaveWithCurve[] wave;
    int[] phase, ticks, trip, munitions, seed, shotOffset;
    float[] phaseTime, circle;
    Vector2[] dec, from;
    bool[] mayShoot;
    Player.BulletShotData0<IWeapon>[] shots;
    LaserBullet laser;
    bool ticking;

    protected override void OnDestroy() {
        base.OnDestroy();
        if (ticking && bullets && bullets.papierAMusique) bullets.papierAMusique.tickCallbacks -= OnTick;
    }

    protected override void Removed(int i, int last) {
        Bullets.MoveLast(wave, i, last);
        Bullets.MoveLast(phase, i, last);
        Bullets.MoveLast(ticks, i, last);
        Bullets.MoveLast(trip, i, last);
        Bullets.MoveLast(munitions, i, last);
        Bullets.MoveLast(seed, i, last);
        Bullets.MoveLast(shotOffset, i, last);
        Bullets.MoveLast(phaseTime, i, last);
        Bullets.MoveLast(circle, i, last);
        Bullets.MoveLast(dec, i, last);
        Bullets.MoveLast(from, i, last);
        Bullets.MoveLast(mayShoot, i, last);
        Bullets.MoveLast(shots, i, last);
    }

    protected override bool Immortal(int i) {
        return wave[i].GetPhase(phase[i]).immortel;
    }

    /// <summary>
    /// Adds an enemy at pos in phase firstPhase. circleFraction is its place on the formation circle
    /// (0..1); seed its rank, which delays its shots by decalmyshot ticks each.
    /// </summary>
    public int AddBullet(int sprite, Vector2 pos, int firstPhase, IEnnemyWaveWithCurve wave, bool mayShoot, Vector2 dec, float circleFraction, int shotSinceLast, int munitions, int seed, int decIndex) {
        Link();
        if (!ticking) {
            // Hooked on the first enemy, once the set's clock mode is settled.
            ticking = true;
            laser = bullets.GetComponent<LaserBullet>();
            bullets.papierAMusique.tickCallbacks += OnTick;
        }
        int i = bullets.AddBullet(sprite, pos);
        bullets.Fit(ref this.wave);
        bullets.Fit(ref phase);
        bullets.Fit(ref ticks);
        bullets.Fit(ref trip);
        bullets.Fit(ref this.munitions);
        bullets.Fit(ref this.seed);
        bullets.Fit(ref shotOffset);
        bullets.Fit(ref phaseTime);
        bullets.Fit(ref circle);
        bullets.Fit(ref this.dec);
        bullets.Fit(ref from);
        bullets.Fit(ref this.mayShoot);
        bullets.Fit(ref shots);
        this.wave[i] = wave;
        this.dec[i] = dec;
        circle[i] = circleFraction;
        this.mayShoot[i] = mayShoot;
        this.seed[i] = seed;
        StartPhase(i, firstPhase, munitions);
        return i;
    }

    void StartPhase(int i, int p, int munitions) {
        EnnemyWaveWithCurve.IPhase ph = wave[i].GetPhase(p);
        phase[i] = p;
        ticks[i] = 0;
        phaseTime[i] = 0;
        trip[i] = ph.trip_duration(dec[i]);
        this.munitions[i] = munitions;
        from[i] = bullets.bullets[i].center;
        shotOffset[i] = (ph.dt_shot_dec_i > 0 ? (int)ph.dt_shot_dec * ph.dt_shot_dec_i : 0) + ph.decalmyshot * seed[i];
        IWeapon w = ConfigIngame.I.PickWeapons<IWeapon>(ph);
        if (w == null) w = ConfigIngame.I.PickWeapons<IWeapon>(wave[i].ennemy);
        Player.BulletShotData0<IWeapon> sd = null;
        if (w != null) {
            sd = new Player.BulletShotData0<IWeapon>();
            sd.seqs = w;
            sd.Reset(bullets.papierAMusique);
        }
        shots[i] = sd;
        if (ph.maxLife > 0 && life != null) {
            life.life[i] = Mathf.Min(life.life[i], ph.maxLife);
        }
    }

    /// <summary>Sends enemy i to its next phase, or out of the set after the last one.</summary>
    public void NextPhase(int i) {
        int p = phase[i] + 1;
        if (p < wave[i].phasesLength) {
            StartPhase(i, p, wave[i].GetPhase(p).munitions);
        } else {
            bullets.remove(i);
        }
    }

    bool dead(int i) {
        return life != null && life.life[i] <= 0;
    }

    /// <summary>The angle a bullet aims at: its facing, or toward the current player.</summary>
    public static float Aim(Bullets.BulletData d, Direction dir) {
        if (dir == Direction.ToPlayer && Player.Current) {
            Vector2 to = Player.Current.center01 - d.center;
            return Mathf.Atan2(to.y, to.x);
        }
        return d.angular - Mathf.PI / 2;
    }

    void Update() {
        Link();
        float dt = bullets.papierAMusique.deltaTime;
        for (int i = bullets.count - 1; i >= 0; i--) {
            Bullets.BulletData d = bullets.bullets[i];
            EnnemyWaveWithCurve.IPhase ph = wave[i].GetPhase(phase[i]);
            phaseTime[i] += dt;
            float t = phaseTime[i];
            Vector2 p = ph.curve != null && ph.curve.Count > 0 ? ph.curve.Evaluate(t * ph.speed) + dec[i] : from[i];
            if (ph.rayonCircleCurve != 0) {
                float u = circle[i] + ph.circle_speed * t;
                u -= Mathf.FloorToInt(u);
                Vector2 o;
                if (ph.curveCircle != null && ph.curveCircle.Count > 1) {
                    o = ph.curveCircle.Evaluate(u * ph.curveCircle.Length);
                } else {
                    o = new Vector2(Mathf.Cos(u * 2 * Mathf.PI), Mathf.Sin(u * 2 * Mathf.PI));
                }
                p += new Vector2(o.x * bullets.rewidth, o.y) * ph.rayonCircleCurve;
            }
            if (ph.timeTransition > 0 && t < ph.timeTransition) {
                p = Vector2.Lerp(from[i], p, t / ph.timeTransition);
            }
            d.center = p;
            switch (ph.rotationType) {
                case EnnemyWaveWithCurve.RotateType.Loop:
                    d.angular += (ph.directionCurve != null ? ph.directionCurve.rotationSpeed : 0) * dt;
                    break;
                case EnnemyWaveWithCurve.RotateType.FollowTimeline:
                    if (ph.directionCurve != null && ph.directionCurve.directions.Length > 0) {
                        d.angular = DirectionCurve.getAngular(ph.directionCurve, d.angular, t, dt, ph.speed, phase[i] == 0);
                    }
                    break;
                default:
                    d.angular = (ph.angularFollow == Direction.ToPlayer ? Aim(d, Direction.ToPlayer) + Mathf.PI / 2 : 0) + ph.angularDec;
                    break;
            }
        }
        Refresh();
    }

    /// <summary>
    /// Fires on the beat: every dt_shot × dt_shot_i ticks after the phase's offset, plus
    /// dt_shot_repeat_i repeats dt_shot_repeat ticks apart; each tick of the weapon counts against
    /// munitions. Then the phase clock advances.
    /// </summary>
    void OnTick(float lastTickTime) {
        for (int i = bullets.count - 1; i >= 0; i--) {
            if (dead(i)) continue;
            EnnemyWaveWithCurve.IPhase ph = wave[i].GetPhase(phase[i]);
            int t = ticks[i] - shotOffset[i];
            int period = (int)ph.dt_shot * ph.dt_shot_i;
            if (mayShoot[i] && shots[i] != null && munitions[i] > 0 && t >= 0 && period > 0) {
                int local = t % period;
                int rep = (int)ph.dt_shot_repeat;
                bool fire = local == 0 || (ph.dt_shot_repeat_i > 0 && rep > 0 && local % rep == 0 && local / rep <= ph.dt_shot_repeat_i);
                Bullets.BulletData d = bullets.bullets[i];
                if (fire && shots[i].Tick(d.center, Aim(d, ph.shotDirectionPlayer) + ph.angularShotDec, ConfigIngame.I.ennemyBulletSpawnConfig, 0, laser, i, d)) {
                    munitions[i]--;
                }
            }
            ticks[i]++;
            if (ticks[i] >= trip[i]) {
                NextPhase(i);
            }
        }
    }
}
