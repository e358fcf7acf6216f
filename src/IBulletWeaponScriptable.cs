/*
 * Declares the read-only settings of a weapon step that fires a volley. It extends the root step
 * contract, which adds the beat interval, spawn points, Preload and dps. It has only getters, so
 * each implementer decides where the values come from.
 */
using UnityEngine;

/// <summary>
/// A weapon step that fires a volley of bullets.
/// </summary>
public interface IBulletWeaponScriptable : IBulletWeaponScriptableROOT
{
    BulletWeaponScriptable.Kind kind { get; }
    int bulletsIndex { get; }
    int spriteindice { get; }
    int n { get; }
    float angular { get; }
    float angularSprite0 { get; }
    float angularSpeed { get; }
    float speedBullet { get; }
    AnimationCurve speedVariation { get; }
    float timeToReachMax { get; }
    float angularDirection0 { get; }
    float angularDirectionangularFactor { get; }
    float angularDirectionangularFactorSpeed { get; }
    float angularDirectionangularFactorSpeedD { get; }
    bool randomshoot { get; }
    float angularDeltaPerTick { get; }
    float angularDeltaPerTickModuled { get; }
    float angularGlobalDec { get; }
    bool spawnFirstIndexModuled { get; }
    int tickmodulo { get; }
    bool tickModuloReverse { get; }
    float angulartickmoduled { get; }
    float ntickmoduled { get; }
    int damage { get; }
    int eventTime { get; }
    /// <summary>
    /// Typed as this same interface, so one volley step can refer to another volley step, which can
    /// refer to a further one.
    /// </summary>
    IBulletWeaponScriptable eventWeapon { get; }
    int launchActif { get; }
    bool eventDestroy { get; }
    /// <summary>
    /// Same wave type that IEnnemyParam returns for sub_ennemy.
    /// </summary>
    IEnnemyWave spawn_ennemy { get; }
    Particule.FxMode fxMode { get; }
    Vector2[] fxPosition { get; }
    float size { get; }
    float speed { get; }
    bool playSoundOnFire { get; }
    RefAudioClip sound { get; }
}
