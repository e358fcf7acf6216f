/*
 * Describes an enemy wave whose enemies follow curves through a list of phases, in two forms: an
 * editable serialized asset and a flat copy rebuilt from a NetStream. Phase0 holds every per-phase
 * setting once and is generic over the curve, direction-curve and weapon types. Phase fills those
 * types with concrete serializable classes, and FlatPhase fills them with interfaces read from the
 * stream; consumers see either one through IPhase. The asset writes a kind tag, the common wave
 * data, nPerCircle, percentSilent and its phases. The flat wave's base constructor reads first,
 * then nPerCircle, percentSilent and the phases, and Complete later hands the full enemy, bonus,
 * weapon and wave lists down to each phase's weapons.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Read-only view shared by the asset and the flat wave, so consumers treat both alike; GetPhase
/// expects indices from 0 to phasesLength - 1.
/// </summary>
public interface IEnnemyWaveWithCurve : IEnnemyWave
{
    float percentSilent { get; }
    EnnemyWaveWithCurve.IPhase GetPhase(int i);
    int nPerCircle { get; }
    int phasesLength { get; }
}

public class EnnemyWaveWithCurve : EnnemyWave, IEnnemyWaveWithCurve
{
    /// <summary>
    /// FlatPhase reads this from the stream as an int, so reordering or inserting members changes
    /// what existing streams decode to.
    /// </summary>
    public enum RotateType
    {
        Loop,
        FollowTimeline,
        Fixed
    }

    [System.Serializable]
    public class Phase : Phase0<WaveCurve, DirectionCurve, BulletWeaponMultiSeq>
    {
        /// <summary>
        /// Adds the main weapon and each per-difficulty weapon to the shared lists through
        /// SerialisationTools.CollectWeapon; WeaponsDifficulty must be non-null here because
        /// Array.ForEach throws on a null array.
        /// </summary>
        public void Collect(List<BonusItem> allBonusses,
                        List<BulletWeaponScriptableROOT> allWeapons,
                        List<EnnemyParam> allEnnemis,
                        List<EnnemyWaveRoot> allWaves)
        {
            SerialisationTools.CollectWeapon(Weapons, allBonusses, allWeapons, allEnnemis, allWaves);
            System.Array.ForEach(WeaponsDifficulty, (w) => SerialisationTools.CollectWeapon(w, allBonusses, allWeapons, allEnnemis, allWaves));
        }
    }

    /// <summary>
    /// Phase data rebuilt from a stream, holding curves and weapons as interfaces rather than
    /// serialized asset types.
    /// </summary>
    public class FlatPhase : Phase0<IWaveCurve, IDirectionCurve, IWeapon>
    {
        /// <summary>
        /// The read order is the wire format for a phase, so any change here needs the matching
        /// change where phases are written; the three enum-typed settings and the three TimeUnit
        /// values all arrive as plain ints.
        /// </summary>
        public FlatPhase(WimpNet.NetStream stream)
        {
            immortel = stream.ReadBool();
            maxLife = stream.ReadInt();
            timeTransition = stream.ReadFloat();
            Weapons = SerialisationTools.ReadWeapon(stream);
            WeaponsDifficulty = stream.ReadTab(SerialisationTools.ReadWeapon);
            curve = SerialisationTools.ReadCurve(stream);
            curveCircle = SerialisationTools.ReadCurve(stream);
            rayonCircleCurve = stream.ReadFloat();
            circle_speed = stream.ReadFloat();
            speed = stream.ReadFloat();
            rotationType = (RotateType)stream.ReadInt();
            directionCurve = SerialisationTools.ReadDCurve(stream);
            angularFollow = (BulletEnnemyMover.Direction)stream.ReadInt();
            angularDec = stream.ReadFloat();
            shotDirectionPlayer = (BulletEnnemyMover.Direction)stream.ReadInt();
            angularShotDec = stream.ReadFloat();
            dt_shot = (PapierAMusique.TimeUnit)stream.ReadInt();
            dt_shot_dec = (PapierAMusique.TimeUnit)stream.ReadInt();
            dt_shot_repeat = (PapierAMusique.TimeUnit)stream.ReadInt();
            dt_shot_i = stream.ReadInt();
            dt_shot_dec_i = stream.ReadInt();
            dt_shot_repeat_i = stream.ReadInt();
            decalmyshot = stream.ReadInt();
            munitions = stream.ReadInt();
        }
        /// <summary>
        /// Each weapon is cast to WeaponFlat before completing, so a non-null weapon of another
        /// type throws InvalidCastException; the WeaponsDifficulty array itself must be non-null
        /// for Array.ForEach.
        /// </summary>
        public void Complete(
                IList<FlatEnnemyParam> all_ennemis,
                IList<IBonusItem> all_bonusses,
                IList<IBulletWeaponScriptableROOT> all_weapons,
                IEnnemyWaveRoot[] all_waves)
        {
            // Weapons and the WeaponsDifficulty slots may be null.
            if (Weapons != null)
                ((WeaponFlat)Weapons).Complete(all_ennemis, all_bonusses, all_weapons, all_waves);
            System.Array.ForEach(WeaponsDifficulty, x => ((WeaponFlat)x)?.Complete(
                 all_ennemis,
                 all_bonusses,
                 all_weapons,
                 all_waves));
        }
    }

    /// <summary>
    /// Everything a running wave reads from one phase: movement along curve and curveCircle,
    /// rotation, aim offsets, ammunition and shot timing, where each timing is a
    /// PapierAMusique.TimeUnit paired with an int. The weapons come from ArmedI.
    /// </summary>
    public interface IPhase : ArmedI<IWeapon>, IMarkEnnemy
    {
        void Preload();
        IWaveCurve curve { get; }
        IWaveCurve curveCircle { get; }
        bool immortel { get; }
        int maxLife { get; }
        float speed { get; }
        float timeTransition { get; }
        float rayonCircleCurve { get; }
        float circle_speed { get; }
        RotateType rotationType { get; }
        IDirectionCurve directionCurve { get; }
        BulletEnnemyMover.Direction angularFollow { get; }
        float angularDec { get; }
        BulletEnnemyMover.Direction shotDirectionPlayer { get; }
        float angularShotDec { get; }
        PapierAMusique.TimeUnit dt_shot { get; }
        int dt_shot_i { get; }
        PapierAMusique.TimeUnit dt_shot_dec { get; }
        int dt_shot_dec_i { get; }
        PapierAMusique.TimeUnit dt_shot_repeat { get; }
        int dt_shot_repeat_i { get; }
        int decalmyshot { get; }
        int munitions { get; }
        int trip_duration(Vector2 dec);
    }

    /// <summary>
    /// The public fields share their names with the IPhase properties, and C# does not allow a
    /// field and a property of one name on a type, so every IPhase and ArmedI member is implemented
    /// explicitly and just returns its field.
    /// </summary>
    [System.Serializable]
    public class Phase0<WCImpl, DCImpl, WImpl> : ArmedI<IWeapon>, IPhase
        where WCImpl : IWaveCurve
        where DCImpl : IDirectionCurve
        where WImpl : IWeapon
    {
        public bool immortel = false;
        public int maxLife = 0;
        public float timeTransition = 0;
        public WImpl Weapons;
        /// <summary>
        /// Read through ArmedI.WeaponsDifficulty by index d; individual slots may be null.
        /// </summary>
        public WImpl[] WeaponsDifficulty;

        public WCImpl curve;
        public WCImpl curveCircle;
        public float rayonCircleCurve = 0;
        public float circle_speed = 0;
        public float speed = 0;
        [HeaderAttribute("Rotation")]
        public RotateType rotationType = RotateType.Fixed;

        public DCImpl directionCurve;
        [HeaderAttribute("Angular")]
        public BulletEnnemyMover.Direction angularFollow = BulletEnnemyMover.Direction.Relative;
        [FloatAngular(Mathf.PI / 2, 12)]
        public float angularDec;

        [HeaderAttribute("Shot direction")]
        public BulletEnnemyMover.Direction shotDirectionPlayer = BulletEnnemyMover.Direction.Relative;

        [FloatAngular(0f, 12)]
        public float angularShotDec = 0;
        [HeaderAttribute("Quand est-ce-qu'on tire ?")]
        public PapierAMusique.TimeUnit dt_shot = PapierAMusique.TimeUnit.Croche;
        public int dt_shot_i = 1;
        public PapierAMusique.TimeUnit dt_shot_dec = PapierAMusique.TimeUnit.DoubleCroche;
        public int dt_shot_dec_i = -1;
        public PapierAMusique.TimeUnit dt_shot_repeat = PapierAMusique.TimeUnit.DoubleCroche;
        public int dt_shot_repeat_i = -1;

        [HeaderAttribute("Quand est-ce-qu'on tire ? : decalage du cercle")]
        public int decalmyshot = 0;

        [HeaderAttribute("Combien de fois tu tires ?")]
        public int munitions;

        IWeapon ArmedI<IWeapon>.Weapons { get { return Weapons; } }

        /// <summary>
        /// Returns null instead of throwing when the array is missing or d is outside it; with
        /// three entries, d = 3 or d = -1 both give null.
        /// </summary>
        IWeapon ArmedI<IWeapon>.WeaponsDifficulty(int d)
        {
            return WeaponsDifficulty == null || d < 0 || d >= WeaponsDifficulty.Length ? null :
                 (IWeapon)WeaponsDifficulty[d];
        }

        IWaveCurve IPhase.curve { get { return curve; } }
        IWaveCurve IPhase.curveCircle { get { return curveCircle; } }
        bool IPhase.immortel { get { return immortel; } }
        int IPhase.maxLife { get { return maxLife; } }
        float IPhase.speed { get { return speed; } }
        float IPhase.timeTransition { get { return timeTransition; } }
        float IPhase.rayonCircleCurve { get { return rayonCircleCurve; } }
        float IPhase.circle_speed { get { return circle_speed; } }
        RotateType IPhase.rotationType { get { return rotationType; } }
        IDirectionCurve IPhase.directionCurve { get { return directionCurve; } }
        BulletEnnemyMover.Direction IPhase.angularFollow { get { return angularFollow; } }
        float IPhase.angularDec { get { return angularDec; } }
        BulletEnnemyMover.Direction IPhase.shotDirectionPlayer { get { return shotDirectionPlayer; } }
        float IPhase.angularShotDec { get { return angularShotDec; } }
        PapierAMusique.TimeUnit IPhase.dt_shot { get { return dt_shot; } }
        int IPhase.dt_shot_i { get { return dt_shot_i; } }
        PapierAMusique.TimeUnit IPhase.dt_shot_dec { get { return dt_shot_dec; } }
        int IPhase.dt_shot_dec_i { get { return dt_shot_dec_i; } }
        PapierAMusique.TimeUnit IPhase.dt_shot_repeat { get { return dt_shot_repeat; } }
        int IPhase.dt_shot_repeat_i { get { return dt_shot_repeat_i; } }
        int IPhase.decalmyshot { get { return decalmyshot; } }
        int IPhase.munitions { get { return munitions; } }

        /// <summary>
        /// Number of time ticks the phase curve takes at the current speed, for the given offset.
        /// With no curve the result is 1; a speed of 0 never ends the trip.
        /// </summary>
        public int trip_duration(Vector2 dec) 
        {
            // Outside play mode the PapierAMusique instance is not queried and a fixed tick of
            // 0.0390625 is used, so the value can still be computed in the editor.
            float dt = Application.isPlaying ?
                     PapierAMusique.I(PapierAMusique.Mode.Freezable).timeTick
                     : 0.0390625f;
            // Worked case: if WaveCurve.to gives 10 for dec and speed is 2, at the fixed tick 10 /
            // 2 / 0.0390625 = 128 ticks; FloorToInt drops any partial tick, and a negative speed
            // gives a negative count.
            return this.curve == null ? 1 : speed == 0 ? int.MaxValue :
                Mathf.FloorToInt(WaveCurve.to(this.curve, dec) / speed / dt);
        }
        /// <summary>
        /// Passes the whole phase to Mark, which sets flags in the buffer the caller shares with
        /// the wave.
        /// </summary>
        public void MarkActiveEnnemies(bool[] buffer)
        {
            Mark(this, buffer);
        }
        public void Preload()
        {
            EnnemyWave.Preload(this);
        }
        /// <summary>
        /// Unlike the ArmedI accessor, this throws when WeaponsDifficulty is null.
        /// </summary>
        public int WeaponsDifficultyCount { get { return WeaponsDifficulty.Length; } }
    }
    /// <summary>
    /// The 0 to 1 range is applied only by the inspector attribute; Write sends the value as it is.
    /// </summary>
    [RangeAttribute(0f, 1f)]
    public float percentSilent;
    public Phase[] phases;
    
    /// <summary>
    /// Multiplies the number of dec entries to give number.
    /// </summary>
    public int nPerCircle = 1;
    float IEnnemyWaveWithCurve.percentSilent { get { return this.percentSilent; } }
    /// <summary>
    /// Indexes phases directly, so i outside the array throws.
    /// </summary>
    IPhase IEnnemyWaveWithCurve.GetPhase(int i)
    {
        return phases[i];
    }

    int IEnnemyWaveWithCurve.nPerCircle { get { return this.nPerCircle; } }

    /// <summary>
    /// Example: nPerCircle 3 with 4 entries in dec gives 12.
    /// </summary>
    public override int number { get { return nPerCircle * dec.Length; } }

    /// <summary>
    /// Requires phases to be non-null, unlike MarkActiveEnnemies and Preload, which skip a null
    /// array.
    /// </summary>
    public int phasesLength
    {
        get
        {
            return phases.Length;
        }
    }

    /// <summary>
    /// The base wave marks first, then each phase writes into the same buffer.
    /// </summary>
    public override void MarkActiveEnnemies(bool[] buffer)
    {
        base.MarkActiveEnnemies(buffer);
        if (phases != null)
        {
            foreach (var p in phases)
            {
                p.MarkActiveEnnemies(buffer);
            }
        }
    }
    /// <summary>
    /// Preloads the base wave's content before that of each phase.
    /// </summary>
    public override void Preload()
    {
        base.Preload();
        if (phases != null)
            foreach (var p in phases)
            {
                p.Preload();
            }
    }
    public override void Write(WimpNet.NetStream stream,
                               List<EnnemyParam> all_ennemis,
                               List<BonusItem> all_bonusses,
                               List<BulletWeaponScriptableROOT> all_weapons)
    {
        // Kind tag written ahead of everything else; MessageLevel writes 0 in the same place.
        stream.WriteInt(2);
        WriteCommon(stream, all_ennemis, all_bonusses, all_weapons);
        // nPerCircle, percentSilent and the phases follow in the exact order the flat constructor
        // reads them back.
        stream.WriteInt(nPerCircle);
        stream.WriteFloat(percentSilent);
        stream.WriteTab(
            (s, p) => SerialisationTools.WritePhase(
                all_ennemis, all_bonusses, all_weapons, s, p),
            phases);
    }
    public override void Collect(List<BonusItem> allBonusses,
                                 List<BulletWeaponScriptableROOT> allWeapons,
                                 List<EnnemyParam> allEnnemis,
                                 List<EnnemyWaveRoot> allWaves)
    {
        CollectCommon(allBonusses, allWeapons, allEnnemis, allWaves);
        // Loops over phases with no null check, so phases must be set before collecting.
        for (int i = 0; i < phases.Length; i++)
        {
            phases[i].Collect(allBonusses, allWeapons, allEnnemis, allWaves);
        }
    }
}
/// <summary>
/// Flat counterpart built from a NetStream; its base constructor runs first and consumes the common
/// wave data before this constructor reads the remaining fields.
/// </summary>
public class EnnemyWaveWithCurveFlat : EnnemyWaveFlat, IEnnemyWaveWithCurve
{
    public int nPerCircle { get; set; }
    public float percentSilent { get; set; }
    public EnnemyWaveWithCurve.FlatPhase[] phases { get; set; }
    public EnnemyWaveWithCurve.IPhase GetPhase(int i)
    {
        return phases[i];
    }
    public EnnemyWaveWithCurveFlat(WimpNet.NetStream stream) : base(stream)
    {
        nPerCircle = stream.ReadInt();
        percentSilent = stream.ReadFloat();
        phases = stream.ReadTab(
                (s) => new EnnemyWaveWithCurve.FlatPhase(s));
    }
    /// <summary>
    /// Completes the base wave first, then each phase; phases is iterated with no null check.
    /// </summary>
    public override void Complete(
                IList<FlatEnnemyParam> all_ennemis,
                IList<IBonusItem> all_bonusses,
                IList<IBulletWeaponScriptableROOT> all_weapons,
                IEnnemyWaveRoot[] all_waves)
    {
        base.Complete(all_ennemis, all_bonusses, all_weapons, all_waves);
        foreach (var p in phases)
        {
            p.Complete(
                 all_ennemis,
                 all_bonusses,
                 all_weapons,
                 all_waves);
        }
    }
    public int phasesLength
    {
        get
        {
            return phases.Length;
        }
    }

    /// <summary>
    /// Same order as the asset: base marks first, then each phase.
    /// </summary>
    public override void MarkActiveEnnemies(bool[] buffer)
    {
        base.MarkActiveEnnemies(buffer);
        if (phases != null)
        {
            foreach (var p in phases)
            {
                p.MarkActiveEnnemies(buffer);
            }
        }
    }
    public override void Preload()
    {
        base.Preload();
        if (phases != null)
            foreach (var p in phases)
            {
                p.Preload();
            }
    }
}
