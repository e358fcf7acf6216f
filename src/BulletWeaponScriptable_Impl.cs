/*
 * Exposes every tuning field of the bullet weapon through explicit IBulletWeaponScriptable
 * properties, each a read-only pass-through to the field of the same name. Because the
 * implementation is explicit, these members can only be reached through an interface reference.
 * That is how the static helpers CMPdps, staticMarkActiveEnnemies and staticPreload read them.
 */
using UnityEngine;

public partial class BulletWeaponScriptable : BulletWeaponScriptableROOT , IBulletWeaponScriptable
{
    #region Interface
    /// <summary>
    /// Getters return the current field values, so any change to a field is seen on the next read
    /// through the interface.
    /// </summary>
    BulletWeaponScriptable.Kind IBulletWeaponScriptable.kind { get { return kind; } }
    int IBulletWeaponScriptable.bulletsIndex { get { return bulletsIndex; } }
    int IBulletWeaponScriptable.spriteindice { get { return spriteindice; } }
    int IBulletWeaponScriptable.n { get { return n; } }
    float IBulletWeaponScriptable.angular { get { return angular; } }
    float IBulletWeaponScriptable.angularSprite0 { get { return angularSprite0; } }
    float IBulletWeaponScriptable.angularSpeed { get { return angularSpeed; } }
    float IBulletWeaponScriptable.speedBullet { get { return speedBullet; } }
    AnimationCurve IBulletWeaponScriptable.speedVariation{ get { return speedVariation; } }
    float IBulletWeaponScriptable.timeToReachMax { get { return timeToReachMax; } }
    float IBulletWeaponScriptable.angularDirection0 { get { return angularDirection0; } }
    float IBulletWeaponScriptable.angularDirectionangularFactor { get { return angularDirectionangularFactor; } }
    float IBulletWeaponScriptable.angularDirectionangularFactorSpeed { get { return angularDirectionangularFactorSpeed; } }
    float IBulletWeaponScriptable.angularDirectionangularFactorSpeedD { get { return angularDirectionangularFactorSpeedD; } }
    bool IBulletWeaponScriptable.randomshoot { get { return randomshoot; } }
    float IBulletWeaponScriptable.angularDeltaPerTick { get { return angularDeltaPerTick; } }
    float IBulletWeaponScriptable.angularDeltaPerTickModuled { get { return angularDeltaPerTickModuled; } }
    float IBulletWeaponScriptable.angularGlobalDec { get { return angularGlobalDec; } }
    bool IBulletWeaponScriptable.spawnFirstIndexModuled { get { return spawnFirstIndexModuled; } }
    int IBulletWeaponScriptable.tickmodulo { get { return tickmodulo; } }
    bool IBulletWeaponScriptable.tickModuloReverse { get { return tickModuloReverse; } }
    float IBulletWeaponScriptable.angulartickmoduled { get { return angulartickmoduled; } }
    float IBulletWeaponScriptable.ntickmoduled { get { return ntickmoduled; } }
    int IBulletWeaponScriptable.damage { get { return damage; } }
    int IBulletWeaponScriptable.eventTime { get { return eventTime; } }
    /// <summary>
    /// The concrete event weapon and spawned wave are returned as their interfaces, so consumers
    /// can walk the chain without knowing the concrete asset types.
    /// </summary>
    IBulletWeaponScriptable IBulletWeaponScriptable.eventWeapon { get { return eventWeapon; } }
    int IBulletWeaponScriptable.launchActif { get { return launchActif; } }
    bool IBulletWeaponScriptable.eventDestroy { get { return eventDestroy; } }
    IEnnemyWave IBulletWeaponScriptable.spawn_ennemy { get { return spawn_ennemy; } }
    Particule.FxMode IBulletWeaponScriptable.fxMode { get { return fxMode; } }
    /// <summary>
    /// Returns the array itself, so a caller that writes into it changes the asset.
    /// </summary>
    Vector2[] IBulletWeaponScriptable.fxPosition { get { return fxPosition; } }
    float IBulletWeaponScriptable.size { get { return size; } }
    float IBulletWeaponScriptable.speed { get { return speed; } }
    bool IBulletWeaponScriptable.playSoundOnFire { get { return playSoundOnFire; } }
    RefAudioClip IBulletWeaponScriptable.sound { get { return sound; } } 
    #endregion
}
