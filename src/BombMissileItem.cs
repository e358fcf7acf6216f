/*
 * Fires missiles from the player and explodes wherever one of them bursts. OnAction loads the
 * tier's shot sequences into a new BulletShotData and subscribes OnTick to the mode's clock.
 * OnTick drives the shots until nshot is used up and then unsubscribes. OnBulletExplode, called
 * from outside when a missile bursts, runs Explode with the current tier and level.
 */
using UnityEngine;
using System;

using BulletShotData = Player.BulletShotData;

[Serializable]
public class BombMissileItem : WeaponItem
{
    public override float multiplier
    {
        get
        {
            return 1.1f;
        }
    }

    [SerializeField]
    [Header("Progression")]
    private float _rangePerTier;
    [SerializeField]
    private BulletWeaponMultiSeq[] _weaponPerTier;
    [SerializeField, Header("Damage")]
    private float _baseDamage = 3000;
    [SerializeField, Header("Sounds")]
    private RefAudioClip _onExplosionSound;

    //*********

    private BulletShotData bsd;
    /// <summary>
    /// Shots left before OnTick unsubscribes, set to twice the first sequence's count, so a count
    /// of 3 allows 6 counted ticks.
    /// </summary>
    private int nshot;

    //*********	
    protected override void OnAction(int level, int tier)
    {
        base.OnAction(level, tier);

        bsd = new BulletShotData();
        bsd.seqs = _weaponPerTier[tier];

        bsd.Reset(PapierAMusique.I(mode));
        nshot = _weaponPerTier[tier][0].count*2;
        PapierAMusique.I(mode).tickCallbacks += OnTick;
    }

    public override void Preload()
    {
        base.Preload();
        SoundEventManager.I.Preload(_onExplosionSound);
    }

    private void Explode(int level,int tier,Vector2 position)
    {
        SoundEventManager.I.PlayLocked(_onExplosionSound);

        int damage = Mathf.RoundToInt(_baseDamage * ConfigIngame.GetScaleDamage(level, multiplier));
        float range = _range + _rangePerTier * tier;
        float scale = _particleScale + (range - _range) / _range;

        // Particle
        _particles.ScaledEmit(ConfigIngame.I.particules, position, _particuleTimeScale, scale);

        //Ennemies Collision
        GlobalWeapons.I.StartCoroutine(CollisionBehavior.BombOnEnnemies(_mode, ConfigIngame.I.all_ennemys_config, position, damage, range, _collisionTimeScale, _progress));
    }

    private void OnTick(float lastTickTime)
    {
        // Only ticks on which Tick returns true count toward nshot.
        if (bsd.Tick(Player.Current.transform, ConfigIngame.I.playersBulletSpawnConfig, 0, null))
        {
            nshot--;
            if (nshot <= 0)
            {
                PapierAMusique.I(mode).tickCallbacks -= OnTick;
            }
        }
    }

    public override void OnBulletExplode(Vector2 position, float angular)
    {
        // Tier and level are read from Data at explosion time, not stored at launch.
        int tier = Data.GetItemTiers(Data.WeaponType.Actif, index);
        int level = Data.GetItemLevel(Data.WeaponType.Actif, index);
        Explode(level, tier, position);
    }
}
