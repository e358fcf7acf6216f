using System.Collections.Generic;
using WimpNet;

/// <summary>
/// Editor side: turns a level asset into the bytes EnnemyWaveMultiSeqFlat reads (the content of
/// GameLib.levels_flat_res[i].res).
/// </summary>
public static class LevelExporter
{
    /// <summary>
    /// Collects every bonus, weapon, enemy and wave the level reaches, writes the four tables, then
    /// the level fields and its sequences as indices into the wave table.
    /// </summary>
    public static byte[] Export(EnnemyWaveMultiSeq level)
    {
        var bonusses = new List<BonusItem>();
        var weapons = new List<BulletWeaponScriptableROOT>();
        var ennemis = new List<EnnemyParam>();
        var waves = new List<EnnemyWaveRoot>();

        foreach (var seq in level.sequences)
        {
            foreach (var wave in seq.items)
            {
                wave.Collect(bonusses, weapons, ennemis, waves);
                if (!waves.Contains(wave))
                    waves.Add(wave);
            }
        }
        SerialisationTools.CollectScriptables(level.bonusses, bonusses);

        var stream = new NetStream();
        stream.WriteTab((s, b) => b.Write(s), bonusses.ToArray());
        stream.WriteTab((s, w) => w.Write(s, ennemis, bonusses, weapons), weapons.ToArray());
        stream.WriteTab((s, e) => e.Write(s, ennemis, bonusses, weapons, waves), ennemis.ToArray());
        stream.WriteTab((s, w) => w.Write(s, ennemis, bonusses, weapons), waves.ToArray());

        stream.WriteInt(level.countEnnemis);
        stream.WriteInt(level.countLife);
        stream.WriteInts(level.numbers);
        stream.WriteTab((s, b) => s.WriteInt(bonusses.IndexOf(b)), level.bonusses);
        stream.WriteInt(level.depth_difficulty);
        stream.WriteInts(level.nextLevels);
        stream.WriteTab((s, seq) => {
            s.WriteInts(seq.Length);
            s.WriteTab((s2, w) => s2.WriteInt(waves.IndexOf(w)), seq.items);
        }, level.sequences);
        return stream.ToArray();
    }
}
