/*
 * Overrides the player's fire with a spike pattern for a level-dependent duration, without the
 * wings animation. OnAction passes StartFire to GlobalWeapons, and StartFire resets the shot data
 * and subscribes OnTick to the mode's clock. OnTick fires until duration elapses. Stop then
 * unsubscribes and releases the override, as it also does on player death.
 */
using System;
using UnityEngine;

using BulletShotData = Player.BulletShotData;

[Serializable]
public class TurtleSpikeItem : WeaponItem
{
    // ==========
    public override Color hitboxColor
    {
        get
        {
            // Colour of the first bullet sprite of the first item of the current tier's first
            // sequence.
            return ((BulletWeaponScriptable)_weaponPerTier[Data.GetItemTiers(Data.WeaponType.Actif, index)][0].getItem(0)).bulletSprite.color[0];
        }
    }

    private float duration
    {
        get
        {
            // Recomputed on each read: _duration 4, a gain of 0.5 and level 2 give 5.
            return _duration + _durationGainPerLevel * Data.GetItemLevel(Data.WeaponType.Actif, index);

        }

    }

    // ********

    [SerializeField, Header("Progression")]
    private BulletWeaponMultiSeq[] _weaponPerTier;
    [SerializeField]
    private float _duration;
    [SerializeField]
    private float _durationGainPerLevel;

    // ********

    private BulletShotData bsd;
    private float _startTime;

    //***********

    public override void Preload()
    {
        base.Preload();
        _weaponPerTier[Data.GetItemTiers(Data.WeaponType.Actif, index)].Preload();
    }

    public override float multiplier
    {
        get
        {
            return 1.1f;
        }
    }

    protected override void OnAction(int level, int tier)
    {
        GlobalWeapons.I.StartOverrideWeapon(StartFire, false, hitboxColor, duration);
    }

    private void StartFire()
    {
        // Created once, so later tier changes do not replace the stored sequences.
        if (bsd == null)
        {
            bsd = new BulletShotData();
            bsd.seqs = _weaponPerTier[Data.GetItemTiers(Data.WeaponType.Actif, index)];
        }

        bsd.Reset(PapierAMusique.I(mode));
        _startTime = PapierAMusique.I(mode).time;
        PapierAMusique.I(mode).tickCallbacks += OnTick;
    }

    private void OnTick(float lastTickTime)
    {
        // Elapsed time on the mode's clock since StartFire.
        float dt = (PapierAMusique.I(mode).time - _startTime);

        if (dt > duration)
        {
            Stop();
            return;
        }
        else
        {
            bsd.Tick(Player.Current.transform, ConfigIngame.I.playersBulletSpawnConfig, 0, null);
        }

    }

    private void Stop()
    {
        PapierAMusique.I(mode).tickCallbacks -= OnTick;
        GlobalWeapons.I.StopOverrideWeapon(null, false);
    }

    public override void OnPlayerDeath()
    {
        base.OnPlayerDeath();
        Stop();
    }
}
