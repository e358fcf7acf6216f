/*
 * Shows a weapon tier in action. Reset destroys the previous spawners and effect, builds bullet
 * spawners for the bullet indices used in the tier's first sequence plus a shoot effect, and
 * creates a fresh BulletShotData. Each demo tick of PapierAMusique.I(mode) then fires that data
 * from (0.5, 0.1) at angle PI/2.
 */
using UnityEngine;
using UnityEngine.UI;

public class WeaponIcon : WeaponIconBase
{
    public override float width { get { return rt.rect.size.x; } }


    void Start()
    {
        Reset();
    }
    public void Reset()
    {
        FixRatio();

        Player.BulletShotData shotData = GameLib.I.l_weapons[weaponIndex].tiers[tierIndex];
        ISequence<IBulletWeaponScriptableROOT> seq0 = shotData.seqs[0];

        // Destroying the earlier spawner objects and effect first keeps repeated Reset calls from
        // stacking them.
        if (configs != null) foreach (var _c in configs) if (_c != null) Destroy(_c.bm.gameObject);

        if (particule_FX) Destroy(particule_FX.gameObject);

        // The array length comes from ConfigLevelSelector when present and from ConfigIngame
        // otherwise; each bulletsIndex must be below it.
        configs = new ConfigIngame.BulletSpawnerConfig[ConfigLevelSelector.I != null ?
            ConfigLevelSelector.I.playersBulletSpawnConfig.Length : ConfigIngame.I.playersBulletSpawnConfig.Length];

        int l = seq0.ItemsLength;
        for (int i = 0; i < l; i++)
        {
            IBulletWeaponScriptableROOT wspr = seq0.getItem(i);
            // Only IBulletWeaponScriptable items get a spawner, and allocIndex returns the
            // existing one when several items share an index.
            if (wspr is IBulletWeaponScriptable)
            {
                IBulletWeaponScriptable wsp = wspr as IBulletWeaponScriptable;
                int k = wsp.bulletsIndex;
                configs[k] = allocIndex(k, false);
            }
            
        }

        particule_FX = allocShootFX(true,false);

        bsd = new Player.BulletShotData();
        bsd.seqs = shotData.seqs;
        bsd.Reset(PapierAMusique.I(mode));
    }
    void OnEnable()
    {
        PapierAMusique.I(mode).tickCallbacks_demo += OnTick;
    }
    void OnDisable()
    {
        // The instance is checked before unsubscribing, since it may no longer exist when this
        // component is disabled.
        if (PapierAMusique.I(mode)) PapierAMusique.I(mode).tickCallbacks_demo -= OnTick;
    }
    void Update()
    {
        hitboxEmit();
    }
    void OnTick(float lastTickTime)
    {
        bsd.Tick(new Vector2(0.5f, 0.1f), Mathf.PI / 2f, configs, 0, null, 0, null, this);
    }
}
