using UnityEngine;

/// <summary>
/// A wave of one enemy type: one spawn per offset in dec, spaced by pauseBetween, with its bonus
/// drops.
/// </summary>
public interface IEnnemyWave : IMarkEnnemy
{
    IEnnemyParam ennemy { get; }
    PapierAMusique.TimeUnit pauseAfter { get; }
    int pauseAfterInt { get; }
    PapierAMusique.TimeUnit pauseBetween { get; }
    int pauseBetweenInt { get; }
    Vector2[] dec { get; }
    bool[] shotAllowed { get; }
    int[] shotAllowedMask { get; }
    float[] bonusRand { get; }
    int bonusesLength { get; }
    IBonusItem bonus(int i);
    void Preload();
}
