/*
 * Detonates a bomb at the player's position, with damage scaled by level and range grown by tier.
 * It emits a particle burst and starts an enemy-damage coroutine, each shifted upward by its own
 * offset.
 */
using System;
using UnityEngine;

[Serializable]
public class BombItem : WeaponItem
{
    public override float multiplier
    {
        get
        {
            return 1.1f;
        }
    }

    [SerializeField]
    private float _baseDamage;

    [SerializeField, Header("Progression")]
    private float _rangePerTier;

    [SerializeField, Range(0f, 1f)]
    private float _offsetLandParticule01 = 0.15f;
    [SerializeField, Range(0f, 1f)]
    private float _offsetLandCollision01 = 0.15f;

    protected override void OnAction(int level, int tier)
    {
        base.OnAction(level, tier);
        Vector2 center = Player.Current.center01;
        Explode(level, tier, center);

    }

    private void Explode(int level, int tier, Vector2 position)
    {
        int damage = Mathf.RoundToInt(_baseDamage * ConfigIngame.GetScaleDamage(level, 1.1f));
        float range = _range + _rangePerTier * tier;
        // Particle scale grows by the relative range gain: _range 0.2, _rangePerTier 0.05 and tier
        // 2 give range 0.3 and scale _particleScale + 0.5.
        float scale = _particleScale + (range - _range) / _range;
        // Particles and collision are offset separately. The coroutine below is hosted by
        // GlobalWeapons.I because this class is not a MonoBehaviour.
        Vector2 dp = new Vector2(0f, _offsetLandParticule01);
        Vector2 dc = new Vector2(0f, _offsetLandCollision01);

        // Particle
        _particles.ScaledEmit(ConfigIngame.I.particules, position + dp, _particuleTimeScale, scale);

        //Ennemies Collision     
        GlobalWeapons.I.StartCoroutine(CollisionBehavior.BombOnEnnemies(_mode, ConfigIngame.I.all_ennemys_config, position + dc, damage, range, _collisionTimeScale, _progress));
    }
}
