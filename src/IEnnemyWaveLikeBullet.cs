using UnityEngine;

/// <summary>
/// A wave whose enemies are placed like the bullets of a weapon shape.
/// </summary>
public interface IEnnemyWaveLikeBullet : IEnnemyWave
{
    int indice_spawn { get; }
    IBulletWeaponScriptable bulletShape { get; }
    float angular { get; }
    Vector2 origin { get; }
    int munitions { get; }
    BulletEnnemyMover.Direction shotDirectionPlayer { get; }
    float angularShotDec { get; }
}
