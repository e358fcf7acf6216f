using WimpNet;

/// <summary>
/// Bonus read back from a level, in BonusItem.Write order.
/// </summary>
public class FlatBonusItem : IBonusItem
{
    public BonusItem.BonusType type { get; set; }
    public float param_f { get; set; }
    public int sprite { get; set; }

    public FlatBonusItem(NetStream stream)
    {
        type = (BonusItem.BonusType)stream.ReadInt();
        param_f = stream.ReadFloat();
        sprite = stream.ReadInt();
    }
}
