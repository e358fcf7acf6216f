/*
 * Animation weapon rebuilt from a stream. The base constructor reads the interval and spawns, and
 * then animationIndex is read. Anim sets the bullet's animation index and birthdate the same way
 * the asset version does.
 */
using WimpNet;
using UnityEngine;
using System.Collections.Generic;

public class FlatBulletWeaponAnimScriptable : FlatBulletWeaponScriptableROOT, IBulletWeaponAnimScriptable
{
    public FlatBulletWeaponAnimScriptable(NetStream stream) : base(stream)
    {
        animationIndex = stream.ReadInt();
    }

    public override float dps(float tickPerSecond)
    {
        return 0;
    }

    public int animationIndex { get; set; }

    public void Anim(Bullets.BulletData bbd, PapierAMusique papierAMusique)
    {
        bbd.animIndex = animationIndex;
        bbd.birthdate = papierAMusique.time;
    }

    public override void MarkActiveEnnemies(bool[] buffer)
    {
    }

    public override void Preload()
    {
    }

    /// <summary>
    /// Holds no references to other objects, so there is nothing to complete.
    /// </summary>
    public override void Complete(
        IList<FlatEnnemyParam> all_ennemis,
        IList<IBonusItem> all_bonusses,
        IList<IBulletWeaponScriptableROOT> all_weapons,
         IEnnemyWaveRoot[] all_waves
        )
    {
    }

}
