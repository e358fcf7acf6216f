/*
 * Base for weapon assets. It holds the firing interval as a music time unit and the spawn points,
 * and exposes them through IBulletWeaponScriptableROOT. It also writes the shared stream header of
 * kind, interval and spawns, which subclasses extend in their full Write.
 */
using UnityEngine;
using System.Collections.Generic;
using WimpNet;

public abstract class BulletWeaponScriptableROOT : ScriptableObject,IBulletWeaponScriptableROOT, TimedObject, IMarkEnnemy
{
    public PapierAMusique.TimeUnit deltaTime = PapierAMusique.TimeUnit.Noire;

    public  Vector2[] spawns;
    PapierAMusique.TimeUnit IBulletWeaponScriptableROOT.deltaTime
    {
        get { return deltaTime; }
    }

    Vector2[] IBulletWeaponScriptableROOT.spawns
    {
        get { return spawns; }
    }

    abstract public int kind_serialisation { get; }
    virtual public int duration
    {
        get {return 1;}
    }

    public bool repeat
    {
        get { return true; }
    }

    abstract public float dps(float tickPerSecond);

    abstract public void Preload();
    abstract public void MarkActiveEnnemies(bool[] buffer);

    /// <summary>
    /// The header order is kind, deltaTime as an int, then spawns. FlatBulletWeaponScriptableROOT
    /// reads deltaTime first, so the kind must already be consumed before that constructor runs. An
    /// oversized spawns array is only logged and is still written.
    /// </summary>
    public void Write(NetStream stream)
    {
        stream.WriteInt(kind_serialisation);
        stream.WriteInt((int)deltaTime);
        if (spawns.Length > 1000)
        {
            Debug.LogError("Serialisation d'un gros tableau");
        }
        stream.WriteTab(SerialisationTools.WriteVector2,spawns);
    }

    abstract public void Write(NetStream stream,
         List<EnnemyParam> all_ennemis,
          List<BonusItem> all_bonusses,
           List<BulletWeaponScriptableROOT> all_weapons);

    abstract public void Collect(List<BonusItem> allBonusses,
List<BulletWeaponScriptableROOT> allWeapons,
List<EnnemyParam> allEnnemis,
List<EnnemyWaveRoot> allWaves);
}
