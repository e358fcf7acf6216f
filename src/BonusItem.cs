using UnityEngine;
using WimpNet;

/// <summary>
/// Bonus asset an enemy can drop: its kind, a parameter (e.g. the rage amount) and the sprite the
/// bonus mover shows.
/// </summary>
public class BonusItem : ScriptableObject, IBonusItem
{
    public enum BonusType
    {
        PowerUp,
        Molotov,
        MegaBomb,
        Bomb,
        Emp,
        MonoLaser,
        BulletRain,
        TurtleSpike,
        MissileBomb,
        RagBar,
        Gift
    }

    public BonusType type;
    public float param_f;
    /// <summary>Sprite index in the bonus set.</summary>
    public int sprite;

    BonusType IBonusItem.type { get { return type; } }
    float IBonusItem.param_f { get { return param_f; } }
    int IBonusItem.sprite { get { return sprite; } }

    /// <summary>
    /// Read back in the same order by FlatBonusItem.
    /// </summary>
    public void Write(NetStream stream)
    {
        stream.WriteInt((int)type);
        stream.WriteFloat(param_f);
        stream.WriteInt(sprite);
    }
}
