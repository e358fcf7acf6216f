using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays sound effects (RefAudioClip one-shots and loops) on a pool of AudioSources, at the sfx
/// volume. A null or unset clip plays nothing, and its onEnd is still called. Two references to
/// the same path count as the same sound.
/// </summary>
public class SoundEventManager : MonoBehaviour
{
    static SoundEventManager _i;
    /// <summary>
    /// Created on first use on its own object that survives scene loads.
    /// </summary>
    public static SoundEventManager I
    {
        get
        {
            if (!_i)
            {
                GameObject go = new GameObject("SoundEventManager");
                DontDestroyOnLoad(go);
                _i = go.AddComponent<SoundEventManager>();
            }
            return _i;
        }
    }

    /// <summary>
    /// A sound being played: it starts at start and ends at end (infinity for a running loop).
    /// </summary>
    public class Sound
    {
        public RefAudioClip clip;
        public AudioSource source;
        public bool loop;
        public float start, end;
        public Action onEnd;
    }

    readonly List<Sound> _sounds = new List<Sound>();
    readonly List<AudioSource> _free = new List<AudioSource>();

    /// <summary>The sounds playing or waiting for their delay, in start order.</summary>
    public IList<Sound> playing { get { return _sounds.AsReadOnly(); } }

    public void Preload(RefAudioClip clip)
    {
        if (clip != null)
            clip.Load();
    }

    public void Play(RefAudioClip clip, float delay = 0)
    {
        Play(clip, null, delay);
    }

    /// <summary>A one-shot; onEnd is called once its length has elapsed.</summary>
    public void Play(RefAudioClip clip, Action onEnd, float delay)
    {
        StartSound(clip, false, delay, onEnd);
    }

    /// <summary>A one-shot that is ignored while the same sound plays.</summary>
    public void PlayLocked(RefAudioClip clip, float delay = 0, Action onEnd = null)
    {
        if (IsPlaying(clip))
            return;
        StartSound(clip, false, delay, onEnd);
    }

    public void PlayLoop(RefAudioClip clip)
    {
        StartSound(clip, true, 0, null);
    }

    /// <summary>Lets the loops of this sound end at the end of their current cycle.</summary>
    public void StopLoop(RefAudioClip clip)
    {
        float now = Time.time;
        foreach (Sound s in _sounds)
        {
            if (s.loop && Same(s.clip, clip))
            {
                float length = s.source.clip.length;
                s.loop = false;
                s.source.loop = false;
                s.end = length > 0 ? s.start + Mathf.CeilToInt((now - s.start) / length) * length : now;
            }
        }
    }

    /// <summary>Stops this sound at once, loop or not.</summary>
    public void StopLoopNow(RefAudioClip clip)
    {
        for (int k = _sounds.Count - 1; k >= 0; k--)
        {
            if (Same(_sounds[k].clip, clip))
                Release(_sounds[k]);
        }
    }

    bool IsPlaying(RefAudioClip clip)
    {
        foreach (Sound s in _sounds)
        {
            if (Same(s.clip, clip))
                return true;
        }
        return false;
    }

    static bool Same(RefAudioClip a, RefAudioClip b)
    {
        return a != null && b != null && a.path == b.path;
    }

    void StartSound(RefAudioClip clip, bool loop, float delay, Action onEnd)
    {
        AudioClip c = clip != null ? clip.Load() : null;
        if (!c)
        {
            if (onEnd != null)
                onEnd();
            return;
        }
        AudioSource source;
        if (_free.Count > 0)
        {
            source = _free[_free.Count - 1];
            _free.RemoveAt(_free.Count - 1);
        }
        else
        {
            source = gameObject.AddComponent<AudioSource>();
        }
        source.clip = c;
        source.loop = loop;
        source.volume = Data.I ? Data.I.pref_sfxVolume.val : 1f;
        if (delay > 0)
            source.PlayDelayed(delay);
        else
            source.Play();
        float start = Time.time + delay;
        _sounds.Add(new Sound
        {
            clip = clip,
            source = source,
            loop = loop,
            start = start,
            end = loop ? float.PositiveInfinity : start + c.length,
            onEnd = onEnd,
        });
    }

    void Release(Sound s)
    {
        s.source.Stop();
        s.source.clip = null;
        _sounds.Remove(s);
        _free.Add(s.source);
    }

    /// <summary>
    /// Ends the sounds whose time is up, then calls their onEnd (which may play new sounds).
    /// </summary>
    void Update()
    {
        float now = Time.time;
        List<Sound> ended = null;
        foreach (Sound s in _sounds)
        {
            if (s.end <= now)
            {
                if (ended == null)
                    ended = new List<Sound>();
                ended.Add(s);
            }
        }
        if (ended == null)
            return;
        foreach (Sound s in ended)
            Release(s);
        foreach (Sound s in ended)
        {
            if (s.onEnd != null)
                s.onEnd();
        }
    }
}
