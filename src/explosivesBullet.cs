/*
 * Runs timed events for bullets on each tick of the music clock that OnTick is subscribed to. Each
 * tick counts every bullet's eventTime down; at zero it can fire a circle shot from the bullet's
 * event weapon, then explodes it through a launch item or removes it. interception lets other code
 * trigger that explosion early.
 */
using UnityEngine;

public class explosivesBullet : MonoBehaviour
{
    public BulletMoverEvent bme;
    public BulletMoverDirection bm;
    public bool player;

    void Awake()
    {
        bme.b.papierAMusique.tickCallbacks += OnTick;
    }
    void OnDestroy()
    {
        if (bme.b.papierAMusique)
        {
            bme.b.papierAMusique.tickCallbacks -= OnTick;
        }
    }

    public void interception(int i)
    {
        if (bme.launchActif[i] != -1)
            ActiveW(i);
    }

    void ActiveW(int i)
    {
        GlobalWeapons.I.GetItem(bme.launchActif[i]).OnBulletExplode(bme.b.bullets[i].center, bme.b.bullets[i].angular);
    }

    void OnTick(float lastTickTime)
    {
        // Iterates downward because bullets may be removed inside the loop.
        for (int i = bm.bullets.count - 1; i >= 0; i--)
        {
            bme.eventTime[i]--;
            // 24 ticks before the event the bullet's sprite alpha period is set to 4.
            if (bme.eventTime[i] == 24)
                bme.b.bullets[i].deco_alphaSpritePeriode_a = 4;
            if (bme.eventTime[i] == 0)
            {
                if (bme.eventWeapon[i] != null)
                {
                    // Reloading the countdown with the weapon's deltaTime, truncated to whole
                    // ticks, makes the event repeat; the shot aims along the bullet's movement via
                    // Atan2.
                    bme.eventTime[i] += (int)bme.eventWeapon[i].deltaTime;
                    Player.BulletShotData0<BulletWeaponMultiSeq>.CircleShoot(
                        bme.eventWeapon[i], (player? ConfigIngame.I.playersBulletSpawnConfig: ConfigIngame.I.ennemyBulletSpawnConfig)[bme.eventWeapon[i].bulletsIndex],
                        bme.cntEvent[i]++,
                        bme.b.bullets[i].center,
                        Mathf.Atan2(bm.directions[i].y, bm.directions[i].x),
                        bme.bonusLevel[i], null, null, null);
                }
                // A bullet with a launch item explodes and is removed even after refiring.
                if (bme.launchActif[i] != -1)
                {
                    ActiveW(i);
                    bm.bullets.remove(i);
                }
                else if (bme.eventDestroy[i])
                {
                    bm.bullets.remove(i);
                }
            }
        }
    }
}
