/*
 * Defines a laser weapon as an editable asset and as a flat copy read from a NetStream, with both
 * exposed through ILaserScriptable. The asset's Write sends the base weapon data through
 * Write(stream), then angulars, laserSize, nHit, periode and tempsCharge. The flat constructor
 * reads those five after its base constructor in the same order. The laser holds only numbers, so
 * marking enemies, preloading, collecting and completing have nothing to do and are left empty.
 */
using System.Collections.Generic;
using UnityEngine;

public interface ILaserScriptable:IBulletWeaponScriptableROOT
{
    int nHit { get; }
    float periode{ get; }
    float tempsCharge{ get; }
    float laserSize { get; }
    float[] angulars { get; }
}
public class LaserScriptable : BulletWeaponScriptableROOT, ILaserScriptable
{
    [HeaderAttribute("nombre de répétitions")]
    public int nHit;
    [HeaderAttribute("temps de chargement")]
    public float tempsCharge;
    [FloatAngular(0f, 12)]
    public float[] angulars;
    [HeaderAttribute("temps total")]
    public float periode = 5f;
    /// <summary>
    /// The 0 to 5 range is applied only by the inspector attribute, not when the value is written.
    /// </summary>
    [RangeAttribute(0f,5f)]
    public float laserSize = 1f;
    int ILaserScriptable.nHit { get { return nHit; } }
    float ILaserScriptable.periode { get { return periode; } }
    float ILaserScriptable.tempsCharge { get { return tempsCharge; } }
    float ILaserScriptable.laserSize { get { return laserSize; } }
    float[] ILaserScriptable.angulars { get { return angulars; } }
    /// <summary>
    /// Returns a constant 1000 whatever tickPerSecond is, so it does not depend on nHit, periode or
    /// any other field.
    /// </summary>
    public override float dps(float tickPerSecond)
    {
        return 1000;
    }
    public override void MarkActiveEnnemies(bool[] buffer)
    {
        
    }
    public override void Preload()
    {
    }
    public override int kind_serialisation { get { return 2; } }
    public override void Write(
        WimpNet.NetStream stream,
        List<EnnemyParam> all_ennemis,
        List<BonusItem> all_bonusses,
        List<BulletWeaponScriptableROOT> all_weapons)
    {
        // Base weapon data goes first; the field order after it is the stream format shared with
        // FlatLaserScriptable.
        Write(stream);
        stream.WriteFloats(angulars);
        stream.WriteFloat(laserSize);
        stream.WriteInt(nHit);
        stream.WriteFloat(periode);
        stream.WriteFloat(tempsCharge);
    }
    public override void Collect(List<BonusItem> allBonusses,
                                 List<BulletWeaponScriptableROOT> allWeapons,
                                 List<EnnemyParam> allEnnemis,
                                 List<EnnemyWaveRoot> allWaves)
    {
    }
}
public class FlatLaserScriptable : FlatBulletWeaponScriptableROOT, ILaserScriptable
{
    public int nHit { get; set; }
    public float periode { get; set; }
    public float tempsCharge { get; set; }
    public float laserSize { get; set; }
    public float[] angulars { get; set; }
    /// <summary>
    /// Reads in exactly the order Write wrote; swapping two float reads would silently exchange the
    /// values.
    /// </summary>
    public FlatLaserScriptable(WimpNet.NetStream stream) : base(stream)
    {
        angulars = stream.ReadFloats();
        laserSize = stream.ReadFloat();
        nHit = stream.ReadInt();
        periode = stream.ReadFloat();
        tempsCharge = stream.ReadFloat();
    }
    /// <summary>
    /// Kept identical to the asset's constant so both forms report the same figure.
    /// </summary>
    public override float dps(float tickPerSecond)
    {
        return 1000;
    }
    public override void MarkActiveEnnemies(bool[] buffer)
    {

    }
    public override void Preload()
    {
    }
    public override void Complete(
            IList<FlatEnnemyParam> all_ennemis,
            IList<IBonusItem> all_bonusses,
            IList<IBulletWeaponScriptableROOT> all_weapons,
            IEnnemyWaveRoot[] all_waves)
    {
    }
}
