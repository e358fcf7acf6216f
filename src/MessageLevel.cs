/*
 * Represents a timed message in a level sequence, optionally a boss warning and optionally with a
 * sound, as an asset and as a flat copy from a NetStream. Both forms report a fixed duration of 12
 * ticks, with ntickToWait equal to it and ntickToWaitAfter of 0. Both preload the sound only when
 * playSound is set. Write emits a 0 tag and then the fields that the flat constructor reads back
 * in the same order.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IMessageLevel : IMarkEnnemy
{
    bool isWarningBoss { get; }
    string Message { get; }
    bool playSound { get; }
    RefAudioClip sound { get; }
}

public class MessageLevel : EnnemyWaveRoot, IMessageLevel
{
    public bool isWarningBoss;
    bool IMessageLevel.isWarningBoss { get { return this.isWarningBoss; } }
    public string Message;
    string IMessageLevel.Message { get { return this.Message; } }
    public bool playSound;
    bool IMessageLevel.playSound { get { return this.playSound; } }
    public RefAudioClip sound;
    RefAudioClip IMessageLevel.sound { get { return this.sound; } }
    public override int duration { get { return 12; } }
    public override int ntickToWait { get { return duration; } }
    public override int ntickToWaitAfter { get { return 0; } }
    /// <summary>
    /// A message references no enemies, so nothing is marked.
    /// </summary>
    public override void MarkActiveEnnemies(bool[] buffer) { }
    public override void Preload() {
        if (playSound)
            SoundEventManager.I.Preload(sound);
    }
    public override void Write(WimpNet.NetStream stream,
                               List<EnnemyParam> all_ennemis,
                               List<BonusItem> all_bonusses,
                               List<BulletWeaponScriptableROOT> all_weapons)
    {
        // The constructor of MessageLevelFlat starts at isWarningBoss, so this 0 tag must already
        // be consumed by whatever reads the stream before calling it.
        stream.WriteInt(0);
        stream.WriteBool(isWarningBoss);
        stream.WriteLString(Message);
        stream.WriteBool(playSound);
        SerialisationTools.WriteRefAudio(stream, sound);
    }
    public override void Collect(List<BonusItem> allBonusses,
                                 List<BulletWeaponScriptableROOT> allWeapons,
                                 List<EnnemyParam> allEnnemis,
                                 List<EnnemyWaveRoot> allWaves)
    {
    }
}
/// <summary>
/// Implements the wave-root interface directly rather than through a flat base class, so it has no
/// Complete step.
/// </summary>
public class MessageLevelFlat : IEnnemyWaveRoot, IMessageLevel
{
    public MessageLevelFlat(WimpNet.NetStream stream)
    {
        isWarningBoss = stream.ReadBool();
        Message = stream.ReadLString();
        playSound = stream.ReadBool();
        sound = SerialisationTools.ReadRefAudioClip(stream);
    }

    public int duration { get { return 12; } }

    public int ntickToWait { get { return duration; } }

    public int ntickToWaitAfter { get { return 0; } }
    public void MarkActiveEnnemies(bool[] buffer) { }

    public void Preload() {
        if (playSound)
            SoundEventManager.I.Preload(sound);
    }
    public bool isWarningBoss { get; set; }

    public string Message { get; set; }

    public bool playSound { get; set; }

    public RefAudioClip sound { get; set; }
    /// <summary>
    /// A message never repeats.
    /// </summary>
    public bool repeat { get { return false; } }
}
