using UnityEngine;

/// <summary>
/// What fires muzzle effects: its effect emitter, its size in board units, the particle layer and
/// whether it may shoot now.
/// </summary>
public interface FXShooter
{
    EmitShootFX shootFX { get; }
    Vector2 rect { get; }
    Particule particule_FX { get; }
    bool CanShoot { get; }
}
