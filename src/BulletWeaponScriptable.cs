/*
 * Holds the tuning for one bullet weapon pattern as an editable asset and passes it to the rest of
 * the game. Collect walks the weapon's spawned enemy wave and its chained event weapon, gathering
 * every asset the pattern depends on into shared lists. Write serialises the fields to a network
 * stream and uses the weapons list that Collect filled to store the event weapon as an index. The
 * static helpers compute damage per second, mark reachable enemies and preload sounds and
 * sub-assets. They work through IBulletWeaponScriptable, so other weapon types can share them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class BulletWeaponScriptable : BulletWeaponScriptableROOT, IMarkEnnemy
{
    public enum Kind
    {
        Ennemy,
        Player,
        Active
    }
    public Kind kind;

    public string bulletScriptName;
    public int bulletsIndex = 0;
    public int spriteindice = 0;
    public Particule.FxMode fxMode = Particule.FxMode.FxPerBullet;
    public float size = 1;
    /// <summary>
    /// Base number of bullets per shot; CMPdps adds round(imod × ntickmoduled) on top of it for
    /// each tick.
    /// </summary>
    public int n = 1;
    [Tooltip("amplitude du tir")]
    public float angular = 2 * Mathf.PI / 3;
    [Tooltip("angle de départ de la sprite")]
    public float angularSprite0 = Mathf.PI;
    [Tooltip("vitesse du bullet (écran par seconde)")]
    public float speedBullet = 0.35f;
    public BulletSprite bulletSprite;
    public AnimationCurve speedVariation = AnimationCurve.Linear(0, 1, 1, 1);
    [Tooltip("vitesse de rotation sur elle même de la sprite")]
    public float angularSpeed;
    public float timeToReachMax;
    [Tooltip("angle de rotation de la trajectoire du bullet (rd par seconde)")]
    public float angularDirection0;
    [Tooltip("angle de rotation de la trajectoire du bullet (rd par seconde) qui sera multiplié par l'indice du tir (gauche ou droite)")]
    public float angularDirectionangularFactor;
    [Tooltip("l'accélération de l'angle de rotation de la trajectoire du bullet")]
    public float angularDirectionangularFactorSpeed;
    [Tooltip("l'accélération de l'angle de rotation de la trajectoire du bullet qui sera multiplié par l'indice du tir (gauche ou droite)")]
    public float angularDirectionangularFactorSpeedD;
    public bool randomshoot = false;
    public float angularDeltaPerTick;
    public float angularDeltaPerTickModuled;
    public float angularGlobalDec;
    public bool spawnFirstIndexModuled = true;
    /// <summary>
    /// Period, in ticks, of the modulated pattern; CMPdps averages over two full periods, that is 2
    /// × tickmodulo ticks.
    /// </summary>
    public int tickmodulo = 1;
    public bool tickModuloReverse = false;
    public float angulartickmoduled;
    public float ntickmoduled;
    public int damage;
    public int eventTime = 60;
    /// <summary>
    /// Second weapon chained to this one; Collect, Write, MarkActiveEnnemies and Preload all follow
    /// it.
    /// </summary>
    public BulletWeaponScriptable eventWeapon;
    public int launchActif = -1;
    public bool eventDestroy = false;
    /// <summary>
    /// Enemy wave this weapon spawns; Write serialises it inline rather than by index, and Collect,
    /// MarkActiveEnnemies and Preload follow it.
    /// </summary>
    public EnnemyWave spawn_ennemy;
    public Vector2[] fxPosition;
	[RangeAttribute(0, 9)]
    public float speed;

    [HeaderAttribute("Sounds")]
    public bool playSoundOnFire = false;
    public RefAudioClip sound;


    /// <summary>
    /// Gathers this weapon and everything it can bring into play into the shared lists that Write
    /// later indexes into, recursing into the spawned wave and the chained event weapon.
    /// </summary>
    public override void Collect(List<BonusItem> allBonusses, List<BulletWeaponScriptableROOT> allWeapons, List<EnnemyParam> allEnnemis, List<EnnemyWaveRoot> allWaves)
    {
        SerialisationTools.CollectWeaponsRoot(this, allWeapons);

        //recupere la liste des bullets spawn en cours de jeu
        if(spawn_ennemy){ spawn_ennemy.Collect(allBonusses, allWeapons, allEnnemis, allWaves); }
        // eventWeapon adds itself as its Collect starts; one already gathered is not recursed
        // into again, so a weapon chain that loops back on itself ends.
        if(eventWeapon && !allWeapons.Contains(eventWeapon)){
            eventWeapon.Collect(allBonusses, allWeapons, allEnnemis, allWaves);
            SerialisationTools.CollectWeaponsRoot(eventWeapon, allWeapons);
        }
    }

    #region serialisation
    /// <summary>
    /// Fixed type tag 0 for this class.
    /// </summary>
    public override int kind_serialisation {
        get{ return 0; }
    }

    public override void Write(WimpNet.NetStream stream, 
                        List<EnnemyParam> all_ennemis, 
                        List<BonusItem> all_bonusses, 
                        List<BulletWeaponScriptableROOT> all_weapons)
    {
        base.Write(stream);
        // This constant, written right after the base fields, and 125, written last, bracket this
        // class's block in the stream; a reader has to consume the same constants in the same
        // places.
        stream.WriteInt(325);

        // Fields follow in a fixed order that any reader must mirror exactly; adding or moving one
        // changes the stream layout.
        stream.WriteInt((int)kind);
        stream.WriteFloat(angular);
        stream.WriteFloat(angularDeltaPerTick);
        stream.WriteFloat(angularDeltaPerTickModuled);
        stream.WriteFloat(angularDirection0);
        stream.WriteFloat(angularDirectionangularFactor);
        stream.WriteFloat(angularDirectionangularFactorSpeed);
        stream.WriteFloat(angularDirectionangularFactorSpeedD);
        stream.WriteFloat(angularGlobalDec);
        stream.WriteFloat(angularSpeed);
        stream.WriteFloat(angularSprite0);
        stream.WriteFloat(angulartickmoduled);
        stream.WriteInt(bulletsIndex);
        stream.WriteInt(damage);
        stream.WriteBool(eventDestroy);
        stream.WriteInt(eventTime);
        // A presence flag comes before the event weapon's index in all_weapons. The index is only
        // meaningful if Collect has already put the weapon there; List.IndexOf gives -1 otherwise.
        if(eventWeapon){
            stream.WriteBool(true);
            stream.WriteInt(all_weapons.IndexOf(eventWeapon));
        }else{
            stream.WriteBool(false);
        }
        stream.WriteInt((int)fxMode);
        stream.WriteTab<Vector2>(SerialisationTools.WriteVector2, fxPosition);
        stream.WriteInt(launchActif);
        stream.WriteInt(n);
        stream.WriteFloat(ntickmoduled);
        stream.WriteBool(playSoundOnFire);
        stream.WriteBool(randomshoot);
        stream.WriteFloat(size);
        SerialisationTools.WriteRefAudio(stream, sound);
        stream.WriteBool(spawnFirstIndexModuled);
        // Unlike eventWeapon, the spawned wave is written inline after its presence flag, and the
        // same lists are passed on so its own references can be indexed.
        if(spawn_ennemy){
            stream.WriteBool(true);
            spawn_ennemy.Write(stream, all_ennemis, all_bonusses, all_weapons);
        }else{
            stream.WriteBool(false);
        }
        stream.WriteFloat(speed);
        stream.WriteFloat(speedBullet);
        SerialisationTools.WriteAnimationCurve(stream, speedVariation);
        stream.WriteInt(spriteindice);
        stream.WriteInt(tickmodulo);
        stream.WriteBool(tickModuloReverse);
        stream.WriteFloat(timeToReachMax);
        stream.WriteInt(125);
    }
    #endregion
    /// <summary>
    /// Delegates to the shared static so other IBulletWeaponScriptable types get the same formula.
    /// </summary>
    public override float dps(float tickPerSecond)
    {
        return CMPdps(this, tickPerSecond);
    }

    //compute bullet damage per second in the wave
    public static float CMPdps(IBulletWeaponScriptable bw, float tickPerSecond)
    {
        // Local n counts elapsed ticks and shadows bw.n, the bullets per shot.
        int n = 0;
        int curdmg = 0;
        // Walks two full modulo cycles. For each tick, BWSmodule gives the modulation value imod,
        // the tick adds its truncated deltaTime to n, and ni = bw.n + round(imod × ntickmoduled)
        // bullets of damage go into curdmg. Example with tickmodulo 1, deltaTime 10, n 3, damage 2
        // and ntickmoduled 0: two ticks give n = 20 and curdmg = 12, so at 60 ticks per second the
        // result is 12 × 60 / 20 = 36.
        for (int i = 0; i < 2*bw.tickmodulo; ++i)
        {
            int imod = Player.BulletShotData0<BulletWeaponMultiSeq>.BWSmodule(bw, i);
            n += (int)bw.deltaTime;
            int ni = bw.n + Mathf.RoundToInt(imod * bw.ntickmoduled);
            curdmg += ni * bw.damage;
        }
        return curdmg * tickPerSecond / n;
    }

    #region utile pour l'affichage des ennemis actifs d'une wave
    public override void MarkActiveEnnemies(bool[] buffer){staticMarkActiveEnnemies(this, buffer);}
    /// <summary>
    /// Sets buffer flags for enemies reachable through the spawned wave and, recursively, through
    /// the event weapon chain; it does not clear the buffer first.
    /// </summary>
    public static void staticMarkActiveEnnemies(IBulletWeaponScriptable s, bool[] buffer)
    {
        if(s.spawn_ennemy != null){s.spawn_ennemy.MarkActiveEnnemies(buffer);}
        if(s.eventWeapon != null){s.eventWeapon.MarkActiveEnnemies(buffer);}
    }
    #endregion


    #region Preload pour le Durectur
    public override void Preload(){staticPreload(this);}
    #endregion

    /// <summary>
    /// Preloads the fire sound only when playSoundOnFire is set, then recurses into the spawned
    /// wave and the event weapon.
    /// </summary>
    public static void staticPreload(IBulletWeaponScriptable s)
    {
        if(s.playSoundOnFire){
            SoundEventManager.I.Preload(s.sound);
        }
        if(s.spawn_ennemy != null){
            s.spawn_ennemy.Preload();
        }
        if(s.eventWeapon != null){
            s.eventWeapon.Preload();
        }
    }
}
