/// <summary>
/// A pickup an enemy can drop: its kind, its parameter and its sprite.
/// </summary>
public interface IBonusItem
{
    BonusItem.BonusType type { get; }
    float param_f { get; }
    int sprite { get; }
}
