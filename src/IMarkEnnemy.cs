/// <summary>
/// Sets buffer[sprite] for each enemy type this object can spawn.
/// </summary>
public interface IMarkEnnemy
{
    void MarkActiveEnnemies(bool[] buffer);
}
