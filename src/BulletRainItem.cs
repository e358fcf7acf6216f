/*
 * Temporarily replaces the player's fire with a bullet rain. OnAction hands StartFire to
 * GlobalWeapons as an override. StartFire resets the shot data and subscribes OnTick to the mode's
 * clock, and OnTick fires until duration has elapsed. Stop then unsubscribes and releases the
 * override, and it also runs on player death.
 */
using System;
using UnityEngine;

using BulletShotData = Player.BulletShotData;

// *********

[Serializable]
public class BulletRainItem : WeaponItem
{
    // ==========
    public override Color hitboxColor
    {
        get
        {
            // Colour of the first bullet sprite of the first item in the current tier's first
            // sequence.
            return ((BulletWeaponScriptable)_weaponPerTier[Data.GetItemTiers(Data.WeaponType.Actif, index)][0].getItem(0)).bulletSprite.color[0];
        }
    }

    private float duration
    {
        get
        {
            // Recomputed on every read from the current level: _duration 3, a gain of 0.5 and
            // level 4 give 5.
            return _duration + _durationGainPerLevel * Data.GetItemLevel(Data.WeaponType.Actif, index);

        }

    }

    public override float multiplier
    {
        get
        {
            return 1.1f;
        }
    }

    // *********

    [SerializeField, Header("Progression")]
    private BulletWeaponMultiSeq[] _weaponPerTier;
    [SerializeField]
    private float _duration;
    [SerializeField]
    private float _durationGainPerLevel;


    // *********

    private BulletShotData bsd;
    private float _startTime;

    //*********

    public override void Preload()
    {
        base.Preload();
        _weaponPerTier[Data.GetItemTiers(Data.WeaponType.Actif, index)].Preload();
    }

    //*********	

    protected override void OnAction(int level, int tier)
    {
        GlobalWeapons.I.StartOverrideWeapon(StartFire, true, hitboxColor, duration);
    }

    private void StartFire()
    {
        // Built once, so the sequences of the tier that was current at first fire are kept
        // afterwards.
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
        float dt = (PapierAMusique.I(mode).time - _startTime);

        if (dt > duration)
        {
            Stop(true);
            return;
        }
        else
        {
            bsd.Tick(Player.Current.transform, ConfigIngame.I.playersBulletSpawnConfig, 0, null);
        }

    }

    /// <summary>
    /// doWingsAnim is true on normal expiry and false on player death.
    /// </summary>
    private void Stop(bool doWingsAnim)
    {
        PapierAMusique.I(mode).tickCallbacks -= OnTick;
        GlobalWeapons.I.StopOverrideWeapon(null, doWingsAnim);
    }

    public override void OnPlayerDeath()
    {
        base.OnPlayerDeath();
        Stop(false);
    }

}
