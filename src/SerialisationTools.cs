using System.Collections.Generic;
using UnityEngine;
using WimpNet;

/// <summary>
/// Shared writers and readers of the level format, and the Collect helpers that gather the assets a
/// level references into the tables it is written from. References go out as table indices; the
/// kind tags pick the flat class on reading.
/// </summary>
public static class SerialisationTools
{
    public static void WriteVector2(NetStream stream, Vector2 v)
    {
        stream.WriteFloat(v.x);
        stream.WriteFloat(v.y);
    }

    public static Vector2 ReadVector2(NetStream stream)
    {
        float x = stream.ReadFloat();
        float y = stream.ReadFloat();
        return new Vector2(x, y);
    }

    /// <summary>
    /// The clip's path; a missing clip is written as "".
    /// </summary>
    public static void WriteRefAudio(NetStream stream, RefAudioClip clip)
    {
        stream.WriteLString(clip == null || clip.path == null ? "" : clip.path);
    }

    /// <summary>
    /// "" gives back null.
    /// </summary>
    public static RefAudioClip ReadRefAudioClip(NetStream stream)
    {
        string path = stream.ReadLString();
        if (string.IsNullOrEmpty(path))
            return null;
        return new RefAudioClip() { path = path };
    }

    /// <summary>
    /// Key count, then time, value, inTangent and outTangent of each key.
    /// </summary>
    public static void WriteAnimationCurve(NetStream stream, AnimationCurve curve)
    {
        stream.WriteTab((s, k) => {
            s.WriteFloat(k.time);
            s.WriteFloat(k.value);
            s.WriteFloat(k.inTangent);
            s.WriteFloat(k.outTangent);
        }, curve == null ? null : curve.keys);
    }

    public static AnimationCurve ReadAnimationCurve(NetStream stream)
    {
        return new AnimationCurve(stream.ReadTab(s => {
            float time = s.ReadFloat();
            float value = s.ReadFloat();
            float inTangent = s.ReadFloat();
            float outTangent = s.ReadFloat();
            return new Keyframe(time, value, inTangent, outTangent);
        }));
    }

    /// <summary>
    /// A presence flag, then each sequence as its run lengths and its steps as indices into
    /// all_weapons. The steps must have been collected first.
    /// </summary>
    public static void WriteWeapon(List<BulletWeaponScriptableROOT> all_weapons, NetStream stream, BulletWeaponMultiSeq weapon)
    {
        if (weapon == null)
        {
            stream.WriteBool(false);
            return;
        }
        stream.WriteBool(true);
        stream.WriteTab((s, seq) => {
            s.WriteInts(seq.Length);
            s.WriteTab((s2, w) => s2.WriteInt(all_weapons.IndexOf(w)), seq.items);
        }, weapon.sequences);
    }

    /// <summary>
    /// Null when no weapon was written. The indices are linked later by WeaponFlat.Complete.
    /// </summary>
    public static WeaponFlat ReadWeapon(NetStream stream)
    {
        if (!stream.ReadBool())
            return null;
        return new WeaponFlat(stream);
    }

    /// <summary>
    /// Reads the kind tag written by BulletWeaponScriptableROOT.Write, then the weapon.
    /// </summary>
    public static IBulletWeaponScriptableROOT ReadWeaponScriptable(NetStream stream)
    {
        int kind = stream.ReadInt();
        switch (kind)
        {
            case 0:
                return new FlatBulletWeaponScriptable(stream);
            case 1:
                return new FlatBulletWeaponAnimScriptable(stream);
            case 2:
                return new FlatLaserScriptable(stream);
        }
        Debug.LogError("SERIALISATION FAILED : weapon kind " + kind);
        return null;
    }

    /// <summary>
    /// Reads the kind tag written first by each wave's Write, then the wave.
    /// </summary>
    public static IEnnemyWaveRoot ReadEnnemyWaveRoot(NetStream stream)
    {
        int kind = stream.ReadInt();
        switch (kind)
        {
            case 0:
                return new MessageLevelFlat(stream);
            case 1:
                return new EnnemyWaveLikeBulletFlat(stream);
            case 2:
                return new EnnemyWaveWithCurveFlat(stream);
        }
        Debug.LogError("SERIALISATION FAILED : wave kind " + kind);
        return null;
    }

    /// <summary>
    /// Field order is the EnnemyWaveWithCurve.FlatPhase read order.
    /// </summary>
    public static void WritePhase(List<EnnemyParam> all_ennemis, List<BonusItem> all_bonusses, List<BulletWeaponScriptableROOT> all_weapons, NetStream stream, EnnemyWaveWithCurve.Phase p)
    {
        stream.WriteBool(p.immortel);
        stream.WriteInt(p.maxLife);
        stream.WriteFloat(p.timeTransition);
        WriteWeapon(all_weapons, stream, p.Weapons);
        stream.WriteTab((s, w) => WriteWeapon(all_weapons, s, w), p.WeaponsDifficulty);
        WriteCurve(stream, p.curve);
        WriteCurve(stream, p.curveCircle);
        stream.WriteFloat(p.rayonCircleCurve);
        stream.WriteFloat(p.circle_speed);
        stream.WriteFloat(p.speed);
        stream.WriteInt((int)p.rotationType);
        WriteDCurve(stream, p.directionCurve);
        stream.WriteInt((int)p.angularFollow);
        stream.WriteFloat(p.angularDec);
        stream.WriteInt((int)p.shotDirectionPlayer);
        stream.WriteFloat(p.angularShotDec);
        stream.WriteInt((int)p.dt_shot);
        stream.WriteInt((int)p.dt_shot_dec);
        stream.WriteInt((int)p.dt_shot_repeat);
        stream.WriteInt(p.dt_shot_i);
        stream.WriteInt(p.dt_shot_dec_i);
        stream.WriteInt(p.dt_shot_repeat_i);
        stream.WriteInt(p.decalmyshot);
        stream.WriteInt(p.munitions);
    }

    /// <summary>
    /// A presence flag, then the points.
    /// </summary>
    public static void WriteCurve(NetStream stream, WaveCurve curve)
    {
        if (curve == null)
        {
            stream.WriteBool(false);
            return;
        }
        stream.WriteBool(true);
        stream.WriteTab(WriteVector2, curve.points);
    }

    public static IWaveCurve ReadCurve(NetStream stream)
    {
        if (!stream.ReadBool())
            return null;
        return new FlatWaveCurve(stream);
    }

    /// <summary>
    /// A presence flag, then DirectionCurve.Write.
    /// </summary>
    public static void WriteDCurve(NetStream stream, DirectionCurve curve)
    {
        if (curve == null)
        {
            stream.WriteBool(false);
            return;
        }
        stream.WriteBool(true);
        curve.Write(stream);
    }

    public static IDirectionCurve ReadDCurve(NetStream stream)
    {
        if (!stream.ReadBool())
            return null;
        return new FlatDirectionCurve(stream);
    }

    public static void CollectWeaponsRoot(BulletWeaponScriptableROOT w, List<BulletWeaponScriptableROOT> all)
    {
        if (!all.Contains(w))
            all.Add(w);
    }

    /// <summary>
    /// Adds every step of every sequence, then lets the step collect what it references.
    /// </summary>
    public static void CollectWeapon(BulletWeaponMultiSeq weapon, List<BonusItem> allBonusses, List<BulletWeaponScriptableROOT> allWeapons, List<EnnemyParam> allEnnemis, List<EnnemyWaveRoot> allWaves)
    {
        if (weapon == null)
            return;
        foreach (var seq in weapon.sequences)
        {
            foreach (var step in seq.items)
            {
                CollectWeaponsRoot(step, allWeapons);
                step.Collect(allBonusses, allWeapons, allEnnemis, allWaves);
            }
        }
    }

    public static void CollectScriptables(BonusItem[] items, List<BonusItem> all)
    {
        if (items == null)
            return;
        foreach (var item in items)
        {
            if (item != null && !all.Contains(item))
                all.Add(item);
        }
    }
}
