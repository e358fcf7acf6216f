/*
 * Plays a three-part sound: a start clip, a loop that begins when the start clip's callback fires,
 * and an end clip. The end clip replaces the loop once the progress passed to Update reaches
 * _startEnding. Stop cuts whichever parts are playing and resets the flags.
 */
using System;
using UnityEngine;

[Serializable]
public class SoundGestion
{
    [SerializeField]
    private RefAudioClip _start;
    [SerializeField]
    private RefAudioClip _loop;
    [SerializeField]
    private RefAudioClip _end;

    bool _isInLoop = false;
    bool _ending = false;

    [SerializeField]
    [Range(0, 1)]
    private float _startEnding = 0.8f;

    public void Preload()
    {
        SoundEventManager.I.Preload(_start);
        SoundEventManager.I.Preload(_end);
        SoundEventManager.I.Preload(_loop);
    }

    public void Start()
    {
        _isInLoop = false;
        _ending = false;
        SoundEventManager.I.PlayLocked(_start, 0, StartLoop);
    }

    public void Stop()
    {
        // Stopping the start clip also drops its callback, so the loop does not start after.
        SoundEventManager.I.StopLoopNow(_start);
        if (_isInLoop)
            SoundEventManager.I.StopLoopNow(_loop);
        if (_ending)
            SoundEventManager.I.StopLoopNow(_end);
        _isInLoop = false;
        _ending = false;
    }

    void StartLoop()
    {
        _isInLoop = true;
        SoundEventManager.I.PlayLoop(_loop);
    }

    void StartEnd()
    {
        _ending = true;
        SoundEventManager.I.StopLoop(_loop);
        SoundEventManager.I.PlayLocked(_end);
    }

    public void Update(float progress01)
    {
        // The end clip is triggered once, and only while the loop is playing, so progress reported
        // during the start clip is ignored.
        if (!_isInLoop || _ending)
            return;
        if (progress01 >= _startEnding)
            StartEnd();
    }

}
