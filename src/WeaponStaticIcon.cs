/*
 * Builds a static preview of one weapon tier's firing pattern. Reset clears any previous particle
 * object and bullet movers, then allocates a spawner config for each bullet index the tier's
 * sequences use. It replays the shot sequence for a simulated stretch of time so bullets are
 * already placed, and ends with a hitbox burst.
 */
using UnityEngine;
using UnityEngine.UI;

public class WeaponStaticIcon : WeaponIconBase {

    private float _width = 125.0f;
    public override float width { get { return _width; } }
    public float margin = 20.0f;

    /// <summary>
    /// Stored width excludes the margin: forceWidth(145) gives width 125 with the default margin of
    /// 20.
    /// </summary>
    public void forceWidth(float w) {
        _width = w - margin;
        FixRatio();
    }

    public void Reset() {
        FixRatio();

        var st = GameLib.I.l_weapons[weaponIndex].tiers[tierIndex];
        if (particule_FX)
            Destroy(particule_FX.gameObject);
        particule_FX = allocShootFX( false , true );

        if(configs != null)
            foreach( var config in configs)
                if(config != null)
                    Destroy( config.bm.gameObject );
        // Sized from the spawn-config list of whichever config object exists; slots for unused
        // bullet indices stay null, so later loops skip nulls. Each bulletsIndex must be below
        // this length.
        configs = new ConfigIngame.BulletSpawnerConfig[ConfigLevelSelector.I != null ?
            ConfigLevelSelector.I.playersBulletSpawnConfig.Length : ConfigIngame.I.playersBulletSpawnConfig.Length];
        // for each bulletIndex renseigned get an allocation
        for( int k = 0 ; k < st.seqs.Count ; ++k ) {
            var s = st.seqs[k];
            for ( int k2 = 0 ; k2 < s.ItemsLength ; ++k2 ) {
                var item = s.getItem(k2);
                int nb = s.Length[k2];
                if(item is IBulletWeaponScriptable) {
                    IBulletWeaponScriptable isr = item as IBulletWeaponScriptable;
                    var i = isr.bulletsIndex;
                    configs[i] = allocIndex(i , true );
                }
            }
        }

        bsd = new Player.BulletShotData();
        bsd.seqs = st.seqs;
        bsd.Reset( PapierAMusique.I(
                ConfigLevelSelector.I != null ?
                ConfigLevelSelector.I.playersBulletMover[0].bullets.mode
                :ConfigIngame.I.playersBulletMover[0].bullets.mode
            )
        );

        // The simulation runs 55 fixed steps of 1/24 s, about 2.3 seconds, from the same (0.5,
        // 0.1) point the player is anchored at.
        float dt = 1.0f / 24.0f;
        for( int k = 55 , j = 0 ; j < k ; ++j ) {

            bsd.Tick(
                new Vector2( 0.5f , 0.1f ) , Mathf.PI / 2 , 
                configs , 0,
                null , 0 ,
                null , 
                this );

            // bulletSpawner
            foreach(var config in configs)
                if(config != null) {
                    config.bm.Avance( dt , 0.05f);
                }

            // Counts bullets inside x in (0, 1) and y in (0, 0.8); the break only leaves one
            // mover's loop, so the total can pass 3.
            int i_in = 0;
            float limit = 
                .8f;
            foreach ( var config in configs) {
                if(config != null) {
                    for( var i = config.bm.bullets.count - 1 ; i >= 0 ; --i ) {
                        var bullet = config.bm.bullets.bullets[i];
                        if( bullet.center.x > 0 && bullet.center.y > 0 && bullet.center.x < 1.0f && bullet.center.y < limit) {
                            ++i_in;
                            if(i_in >= 3)
                                break;
                        }
                    }
                }
            }
            // With fewer than three bullets on screen during the last 5 steps, the run is extended
            // by 5, and that repeats until the pattern shows, for 10 seconds (240 steps) at most.
            if( (i_in < 3) && (k - j < 5) && k < 240 )
                k+= 5;
        }

        hitboxEmit();
     }
}
