using System;
using System.Collections.Generic;

/// <summary>
/// A level: its wave sequences, its settings and its bonus set.
/// </summary>
public interface ILevel
{
    List<T> ConvertAll<T>(Converter<ISequence<IEnnemyWaveRoot>, T> func);
    int CountEnnemis { get; }
    int CountLife { get; }
    int[] Numbers { get; }
    int DepthDifficulty { get; }
    int[] NextLevels { get; }
    int bonusesLength { get; }
    IBonusItem bonus(int i);
}
