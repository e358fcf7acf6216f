using System;

/// <summary>
/// A weapon: one sequence of weapon steps per track.
/// </summary>
public interface IWeapon : IMultiSeq<ISequence<IBulletWeaponScriptableROOT>>
{
    void ForEach(Action<IBulletWeaponScriptableROOT> f);
    void Preload();
    bool Error { get; }
}
