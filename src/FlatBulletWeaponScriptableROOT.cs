/*
 * Base for weapons rebuilt from a stream. The constructor reads the firing interval and spawn
 * points. Subclasses read their own fields after it and resolve cross references in Complete once
 * every object exists.
 */
using UnityEngine;
using System.Collections;
using WimpNet;
using System.Collections.Generic;

public abstract class FlatBulletWeaponScriptableROOT : IBulletWeaponScriptableROOT, TimedObject, IMarkEnnemy
{

    public PapierAMusique.TimeUnit deltaTime { get; set; }
    public Vector2[] spawns { get; set; }

    virtual public int duration
    {
        get { return 1; }
    }

    public bool repeat
    {
        get { return true; }
    }

    abstract public float dps(float tickPerSecond);

    abstract public void Preload();
    abstract public void MarkActiveEnnemies(bool[] buffer);

    /// <summary>
    /// Reads deltaTime, then spawns, the order BulletWeaponScriptableROOT.Write emits after the
    /// kind.
    /// </summary>
    public FlatBulletWeaponScriptableROOT(NetStream stream)
    {
        deltaTime = (PapierAMusique.TimeUnit)stream.ReadInt();
        spawns = stream.ReadTab(SerialisationTools.ReadVector2);
    }

    abstract public void Complete(
        IList<FlatEnnemyParam> all_ennemis,
        IList<IBonusItem> all_bonusses,
        IList<IBulletWeaponScriptableROOT> all_weapons,
        IEnnemyWaveRoot[] all_waves
        );
}
