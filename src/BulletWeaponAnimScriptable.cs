/*
 * Weapon asset that fires nothing and only switches a bullet's animation. Anim stores
 * animationIndex on the bullet and stamps its birthdate with the current music time. Write appends
 * animationIndex after the shared header, which is the order FlatBulletWeaponAnimScriptable reads
 * back.
 */
using UnityEngine;
using System.Collections.Generic;
using WimpNet;

public class BulletWeaponAnimScriptable : BulletWeaponScriptableROOT, IBulletWeaponAnimScriptable
{
    public int animationIndex=0;

    int IBulletWeaponAnimScriptable.animationIndex
    {
        get { return animationIndex; }
    }

    public override float dps(float tickPerSecond)
    {
        return 0;
    }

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

    public override void Write(NetStream stream, List<EnnemyParam> all_ennemis, List<BonusItem> all_bonusses, List<BulletWeaponScriptableROOT> all_weapons)
    {
        Write(stream);
        stream.WriteInt(animationIndex);
    }

    public override void Collect( List<BonusItem> allBonuses,
List<BulletWeaponScriptableROOT> allWeapons,
List<EnnemyParam> allEnnemis,
List<EnnemyWaveRoot> allWaves)
    {
    }

    /// <summary>
    /// The kind value that the base Write puts first in the stream.
    /// </summary>
    public override int kind_serialisation
    {
        get { return 1; }
    }
}
