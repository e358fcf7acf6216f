using System;
using UnityEngine;

/// <summary>
/// A reference to a sound asset, loaded on demand from Resources by its path. An empty path means
/// no sound. A path with no asset behind it gives a silent clip of DEFAULT_LENGTH seconds, named
/// after the path.
/// </summary>
[Serializable]
public class RefAudioClip
{
    const float DEFAULT_LENGTH = 1f;

    /// <summary>Resources path (or name) of the clip; empty for none.</summary>
    public string path;

    [NonSerialized]
    AudioClip _clip;

    public RefAudioClip()
    {
    }

    public RefAudioClip(string path)
    {
        this.path = path;
    }

    /// <summary>
    /// The clip, loaded on the first call and kept; null when the path is empty.
    /// </summary>
    public AudioClip Load()
    {
        if (!_clip && !string.IsNullOrEmpty(path))
        {
            _clip = Resources.Load<AudioClip>(path);
            if (!_clip)
                _clip = new AudioClip(path, DEFAULT_LENGTH);
        }
        return _clip;
    }
}
