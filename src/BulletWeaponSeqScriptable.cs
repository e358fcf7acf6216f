/*
 * A sequence asset of bullet weapons; its error flag comes from Sequences.error run over this
 * sequence.
 */
using UnityEngine;

public class BulletWeaponSeqScriptable : SequenceScriptableObject<BulletWeaponScriptableROOT, IBulletWeaponScriptableROOT>{

    public override bool error{
        get {
            return Sequences.error<IBulletWeaponScriptableROOT>(this);
        }
    }
}
