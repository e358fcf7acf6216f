/*
 * Asset grouping weapon sequences. Preload and the IWeapon ForEach both walk every weapon in every
 * sequence.
 */
using UnityEngine;

public class BulletWeaponMultiSeq : MultiSeq<BulletWeaponSeqScriptable, BulletWeaponScriptableROOT, IBulletWeaponScriptableROOT>,IWeapon
{

    public void Preload()
    {
        ForEach(x => x.Preload());
    }

    void IWeapon.ForEach(System.Action<IBulletWeaponScriptableROOT> f)
    {
        ForEach(f);
    }
}
