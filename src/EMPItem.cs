/*
 * Sends an EMP pulse from the player through the bullets of _targets, with Int32.MaxValue damage.
 * Level multiplies both timescales and tier widens the range. The coroutine handle is kept so
 * OnQuit can stop it along with the sound.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class EMPItem : WeaponItem
{
    [SerializeField]
    private BulletMoverDirection[] _targets;
    [SerializeField, Header("Progression")]
    private float _scaleTimePerLevel;
    [SerializeField]
    private float _rangePerTier;
    [SerializeField, Header("Sounds")]
    private SoundGestion _sound;
    [SerializeField]
    private float _globalScale = 1f;

    private Coroutine _c;

    public override void Preload()
    {
        base.Preload();        
        _sound.Preload();
    }

    protected override void OnAction(int level, int tier)
    {
        base.OnAction(level, tier);

        _sound.Start();

        // Level 4 with _scaleTimePerLevel 0.25 gives 2, which halves the logged duration
        // 1/scaleCT.
        float scaleTime = 1f + _scaleTimePerLevel * level;
        float scaleCT = _collisionTimeScale * scaleTime; // TIMESCALE
        float scaleT = _particuleTimeScale * scaleTime; // TIMESCALE

        Debug.Log("Duration = " + (1f/scaleCT));

        float range = _range + _rangePerTier * tier;
        float scale = _particleScale + (range - _range) / _range;

        // _globalScale is applied after the tier growth, so it scales both the range and the
        // particle size.
        range *= _globalScale;
        scale *= _globalScale;

        Vector2 position = Player.Current.center01;

        _particles.ScaledEmit(ConfigIngame.I.particules, position, scaleT, scale);

        _c = GlobalWeapons.I.StartCoroutine(CollisionBehavior.MolotovOnBullets(_mode, _targets, position, Int32.MaxValue, range, scaleCT, _progress, _sound.Update));
    }

    //*********

    public override void OnQuit()
    {
        base.OnPlayerDeath();
        // Only the last started coroutine is held, and _c stays null until the first use.
        if (_c != null)
        {            
            GlobalWeapons.I.StopCoroutine(_c);
        }
        _sound.Stop();
    }
}
