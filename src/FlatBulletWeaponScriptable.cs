/*
 * Runtime weapon rebuilt from a stream, holding every firing parameter as a property. The
 * constructor reads the base header, a 325 marker, each field in a fixed order, and a 125 marker.
 * Complete later turns the stored weapon index into a reference and completes any spawned wave.
 * dps, MarkActiveEnnemies and Preload hand this object to static helpers on
 * BulletWeaponScriptable.
 */
using UnityEngine;
using System.Collections;
using WimpNet;
using System.Collections.Generic;

public class FlatBulletWeaponScriptable : FlatBulletWeaponScriptableROOT, IBulletWeaponScriptable, TimedObject, IMarkEnnemy
{
    /// <summary>
    /// Index into the all_weapons list passed to Complete, or -1 when the stream marks no event
    /// weapon.
    /// </summary>
    int eventWeaponI;

    public FlatBulletWeaponScriptable(NetStream stream) : base(stream)
    {
        int ch = stream.ReadInt();
        // A wrong marker is only logged and reading continues, so a misaligned stream yields
        // shifted values instead of stopping.
        if (ch != 325) Debug.LogError("SERIALISATION FAILED "+ch);
        // Every read below must stay in this exact order. Each one consumes the next value, so
        // moving or dropping one shifts all later fields.
        kind = (BulletWeaponScriptable.Kind)(stream.ReadInt());
        angular = stream.ReadFloat();
        angularDeltaPerTick = stream.ReadFloat();
        angularDeltaPerTickModuled = stream.ReadFloat();
        angularDirection0 = stream.ReadFloat();
        angularDirectionangularFactor = stream.ReadFloat();
        angularDirectionangularFactorSpeed = stream.ReadFloat();
        angularDirectionangularFactorSpeedD = stream.ReadFloat();
        angularGlobalDec = stream.ReadFloat();
        angularSpeed = stream.ReadFloat();
        angularSprite0 = stream.ReadFloat();
        angulartickmoduled = stream.ReadFloat();
        bulletsIndex = stream.ReadInt();
        damage = stream.ReadInt();
        eventDestroy = stream.ReadBool();
        eventTime = stream.ReadInt();
        // Optional reference: a bool flag, followed by the index only when the flag is set.
        if (stream.ReadBool())
        {
            eventWeaponI = stream.ReadInt();
        }
        else
        {
            eventWeaponI = -1;
        }
        fxMode = (Particule.FxMode)stream.ReadInt();
        fxPosition = stream.ReadTab(SerialisationTools.ReadVector2);
        launchActif = stream.ReadInt();
        n = stream.ReadInt();
        ntickmoduled = stream.ReadFloat();
        playSoundOnFire = stream.ReadBool();
        randomshoot = stream.ReadBool();
        size = stream.ReadFloat();
        sound = SerialisationTools.ReadRefAudioClip(stream);
        spawnFirstIndexModuled = stream.ReadBool();
        // Optional wave: the bool flag decides whether one is read. A wave that is not an
        // IEnnemyWave becomes null through the as cast.
        if (stream.ReadBool())
        {
            spawn_ennemy = SerialisationTools.ReadEnnemyWaveRoot(stream) as IEnnemyWave;
        }
        speed = stream.ReadFloat();
        speedBullet = stream.ReadFloat();
        speedVariation = SerialisationTools.ReadAnimationCurve(stream);
        spriteindice = stream.ReadInt();
        tickmodulo = stream.ReadInt();
        tickModuloReverse = stream.ReadBool();
        timeToReachMax = stream.ReadFloat();

        // Closing marker; a mismatch is only logged.
        if (stream.ReadInt() != 125) Debug.LogError("BAD CHECKSUM");

    }


    /// <summary>
    /// Must run once all_weapons holds every weapon, because eventWeaponI indexes it directly and
    /// the item there must cast to IBulletWeaponScriptable. A spawned EnnemyWaveFlat is completed
    /// with the same lists, a MessageLevelFlat needs nothing, and any other type is logged.
    /// </summary>
    public override void Complete(
      IList<FlatEnnemyParam> all_ennemis,
      IList<IBonusItem> all_bonusses,
      IList<IBulletWeaponScriptableROOT> all_weapons,
      IEnnemyWaveRoot[] all_waves
        )
    {
        if (eventWeaponI != -1)
        {
            eventWeapon = (IBulletWeaponScriptable)all_weapons[eventWeaponI];

        }
        if (spawn_ennemy != null)
        {
            if (spawn_ennemy is EnnemyWaveFlat)
            {
                ((EnnemyWaveFlat)spawn_ennemy).Complete(all_ennemis, all_bonusses, all_weapons,all_waves);

            }
            else if (spawn_ennemy is MessageLevelFlat)
            {
            }
            else
            Debug.LogError("spawn ennemy is "+spawn_ennemy.GetType());

        }
    }

    public BulletWeaponScriptable.Kind kind { get; set; }
    public float angular { get; set; }
    public float angularDeltaPerTick { get; set; }
    public float angularDeltaPerTickModuled { get; set; }
    public float angularDirection0 { get; set; }
    public float angularDirectionangularFactor { get; set; }
    public float angularDirectionangularFactorSpeed { get; set; }
    public float angularDirectionangularFactorSpeedD { get; set; }
    public float angularGlobalDec { get; set; }
    public float angularSpeed { get; set; }
    public float angularSprite0 { get; set; }
    public float angulartickmoduled { get; set; }
    public int bulletsIndex { get; set; }
    public int damage { get; set; }
    public bool eventDestroy { get; set; }
    public int eventTime { get; set; }
    public IBulletWeaponScriptable eventWeapon { get; set; }
    public Particule.FxMode fxMode { get; set; }
    public Vector2[] fxPosition { get; set; }
    public int launchActif { get; set; }
    public int n { get; set; }
    public float ntickmoduled { get; set; }
    public bool playSoundOnFire { get; set; }
    public bool randomshoot { get; set; }
    public float size { get; set; }
    public RefAudioClip sound { get; set; }
    public bool spawnFirstIndexModuled { get; set; }
    public IEnnemyWave spawn_ennemy { get; set; }
    public float speed { get; set; }
    public float speedBullet { get; set; }
    public AnimationCurve speedVariation { get; set; }
    public int spriteindice { get; set; }
    public int tickmodulo { get; set; }
    public bool tickModuloReverse { get; set; }
    public float timeToReachMax { get; set; }

    public override float dps(float tickPerSecond)
    {
        return BulletWeaponScriptable.CMPdps(this,tickPerSecond);
    }

    public override void MarkActiveEnnemies(bool[] buffer)
    {
        BulletWeaponScriptable.staticMarkActiveEnnemies(this,buffer);
    }

    public override void Preload()
    {
        BulletWeaponScriptable.staticPreload(this);
    }

}
