/// <summary>
/// Consumable ids, in the HelpItems slot order; any other id is the rotating shield.
/// </summary>
public static class Skill {
    /// <summary>One more active-weapon ammo.</summary>
    public const int IMMEDIATE = 0;
    public const int SHIELD = 1;
}
