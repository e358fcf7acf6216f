using UnityEngine;

/// <summary>
/// The rotating shield help item: balls circle the current ship and destroy the enemy shots they
/// touch, until the ship dies or the level restarts. Sizes are in 0..1 board units.
/// </summary>
public class CircularBallShield : MonoBehaviour {
    /// <summary>Ball objects, placed in the ships' local space (siblings of the Player objects).</summary>
    public RectTransform[] balls;
    public float radius = 0.08f;
    public float ballSize = 0.015f;
    /// <summary>Radians per second.</summary>
    public float speed = 4f;

    bool running;
    float angle;

    public void Init() {
        Stop();
    }

    public void StartShield() {
        running = true;
        angle = 0;
        foreach (RectTransform b in balls)
            b.gameObject.SetActive(true);
        Place();
    }

    public void Stop() {
        running = false;
        foreach (RectTransform b in balls)
            b.gameObject.SetActive(false);
    }

    /// <summary>The balls follow whichever ship is current.</summary>
    public void OnPlayerSwitch() {
        if (running)
            Place();
    }

    void Update() {
        if (!running || Player.Current == null)
            return;
        angle += speed * PapierAMusique.I(PapierAMusique.Mode.Normal).deltaTime;
        Place();
        foreach (ConfigIngame.BulletSpawnerConfig c in ConfigIngame.I.ennemyBulletSpawnConfig) {
            Bullets shots = c.bm.bullets;
            for (int j = shots.count - 1; j >= 0; j--) {
                Bullets.BulletData s = shots.bullets[j];
                float size = shots.s[s.sprite].contentSize * s.size;
                for (int i = 0; i < balls.Length; i++) {
                    if (shots.hit(ballCenter(i), ballSize, s.center, size)) {
                        c.bm.HasBeenHit(j, ConfigIngame.I.explosion_dammage, BulletMoverInfo.HitStatus.Destroyed);
                        break;
                    }
                }
            }
        }
    }

    Vector2 ballCenter(int i) {
        float a = angle + Mathf.PI * 2 * i / balls.Length;
        Bullets b01 = Player.Current.bullets01;
        return Player.Current.center01 + new Vector2(Mathf.Cos(a) * radius * b01.rewidth, Mathf.Sin(a) * radius);
    }

    void Place() {
        if (Player.Current == null)
            return;
        for (int i = 0; i < balls.Length; i++)
            balls[i].localPosition = Player.Current.bullets01.toLocalPosition(ballCenter(i));
    }
}
