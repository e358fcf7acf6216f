/// <summary>
/// Something that carries a weapon, optionally one per difficulty.
/// </summary>
public interface ArmedI<T> where T : IWeapon
{
    T Weapons { get; }
    /// <summary>Null when d is out of range.</summary>
    T WeaponsDifficulty(int d);
    int WeaponsDifficultyCount { get; }
}
