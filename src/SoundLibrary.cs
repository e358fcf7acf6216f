using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's music and named sounds. Music plays on two channels: the track (the level music,
/// in game or boss, and the planet selector music) and the slow music (the start ambiance, game
/// over and good job). Named sounds and jingles are one-shots through SoundEventManager. An
/// enemy type's scream is the named sound "Scream" + the type's name, e.g. "ScreamInsectoid".
/// </summary>
public class SoundLibrary : MonoBehaviour
{
    static SoundLibrary _instance;
    /// <summary>
    /// The library placed in the scene (kept across scenes), or an empty one created on first use.
    /// </summary>
    public static SoundLibrary instance
    {
        get
        {
            if (!_instance)
                _instance = FindObjectOfType<SoundLibrary>();
            if (!_instance)
                new GameObject("SoundLibrary").AddComponent<SoundLibrary>();
            return _instance;
        }
    }

    [Serializable]
    public class NamedSound
    {
        public string name;
        public RefAudioClip clip;
    }

    public List<NamedSound> sounds = new List<NamedSound>();

    [Header("Music")]
    public RefAudioClip inGameMusic;
    public RefAudioClip bossMusic;
    public RefAudioClip ambiance;
    public RefAudioClip gameOverMusic;
    public RefAudioClip goodJobMusic;
    public RefAudioClip planetSelectorMusic;

    [Header("Jingles")]
    public RefAudioClip readyGo;
    public RefAudioClip goodJobJingle;

    /// <summary>The level music channel.</summary>
    public AudioSource track { get; private set; }
    /// <summary>The ambiance, game over and good job channel.</summary>
    public AudioSource slowMusic { get; private set; }

    Dictionary<string, RefAudioClip> _byName;

    void Awake()
    {
        if (_instance && _instance != this)
        {
            Destroy(gameObject);
            return;
        }
        _instance = this;
        DontDestroyOnLoad(gameObject);
        track = gameObject.AddComponent<AudioSource>();
        track.loop = true;
        slowMusic = gameObject.AddComponent<AudioSource>();
        slowMusic.loop = true;
    }

    /// <summary>The named sound, or null. The names are read from sounds on the first lookup.</summary>
    RefAudioClip Get(string name)
    {
        if (_byName == null)
        {
            _byName = new Dictionary<string, RefAudioClip>();
            foreach (NamedSound s in sounds)
                _byName[s.name] = s.clip;
        }
        RefAudioClip clip;
        _byName.TryGetValue(name, out clip);
        return clip;
    }

    /// <summary>Plays clip from its start on the channel, unless it is already playing there.</summary>
    static void PlayOn(AudioSource source, RefAudioClip clip)
    {
        AudioClip c = clip != null ? clip.Load() : null;
        if (c && source.clip == c && source.isPlaying)
            return;
        source.Stop();
        source.clip = c;
        if (c)
            source.Play();
    }

    public void PlayInGameSound(string name, float delay = 0)
    {
        SoundEventManager.I.Play(Get(name), delay);
    }

    /// <summary>Loads every named sound.</summary>
    public void Preload()
    {
        foreach (NamedSound s in sounds)
            SoundEventManager.I.Preload(s.clip);
    }

    public void Preload(string name)
    {
        SoundEventManager.I.Preload(Get(name));
    }

    public void PreloadScream(EnnemyParam.EnnemyType type)
    {
        Preload("Scream" + type);
    }

    /// <summary>Does not stack: a scream already playing is not started again.</summary>
    public void PlayScream(EnnemyParam.EnnemyType type)
    {
        SoundEventManager.I.PlayLocked(Get("Scream" + type));
    }

    public void PreloadBossMusic()
    {
        SoundEventManager.I.Preload(bossMusic);
    }

    /// <summary>Switches the track to the boss music; nothing happens if it already plays.</summary>
    public void PlayBossMusic()
    {
        PlayOn(track, bossMusic);
    }

    /// <summary>The track stops for the warning sound; the boss music comes with the boss.</summary>
    public void PlayWarningBoss(RefAudioClip clip)
    {
        track.Pause();
        SoundEventManager.I.PlayLocked(clip);
    }

    /// <summary>The level waits for the countdown: the track stops and the ambiance plays.</summary>
    public void PlayBeginningAmbiance()
    {
        track.Stop();
        PlayOn(slowMusic, ambiance);
    }

    /// <summary>The countdown's sound, and the in-game music from its start.</summary>
    public void PlayReadyGo()
    {
        SoundEventManager.I.Play(readyGo);
        slowMusic.Stop();
        track.Stop();
        PlayOn(track, inGameMusic);
    }

    public void PlayGoodJobJingle()
    {
        SoundEventManager.I.Play(goodJobJingle);
    }

    public void PlayGoodJobMusic()
    {
        PlayOn(slowMusic, goodJobMusic);
    }

    public void PlayGameOverMusic()
    {
        PlayOn(slowMusic, gameOverMusic);
    }

    /// <summary>After a continue: the game over music stops and the paused track goes on.</summary>
    public void ResumeInGameMusic()
    {
        slowMusic.Stop();
        track.UnPause();
    }

    public void PauseMusicTrack()
    {
        track.Pause();
    }

    public void PauseSlowMusic()
    {
        slowMusic.Pause();
    }

    public void RestartWithPlanetSelectorMusic()
    {
        track.Stop();
        PlayOn(track, planetSelectorMusic);
    }
}
