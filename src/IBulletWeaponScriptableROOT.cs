using UnityEngine;

/// <summary>
/// One weapon step of any kind: its beat interval and spawn points.
/// </summary>
public interface IBulletWeaponScriptableROOT : TimedObject, IMarkEnnemy
{
    PapierAMusique.TimeUnit deltaTime { get; }
    Vector2[] spawns { get; }
    void Preload();
    float dps(float tickPerSecond);
}
