/*
 * Plays named particle sequences. Each sequence is a list of bursts fired at normalized times over
 * a duration measured on one of the game clocks. Awake indexes the serialized sequences by name,
 * and each Play runs its own coroutine, which fires the due bursts each frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RandomParticle : MonoBehaviour
{
    static RandomParticle _instance;
    public static RandomParticle instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType<RandomParticle>();
            return _instance;
        }
    }
    [SerializeField]
    private RandomParticleInfo[] _particles;
    private Dictionary<string, RandomParticleInfo> _map = new Dictionary<string, RandomParticleInfo>();

    public void Preload(Particule p)
    {
        for(int i = 0; i < _particles.Length; ++i)
        {
            for (int j = 0; j < _particles[i].bursts.Length; ++j)
            {
                _particles[i].bursts[j].particles.Preload(p);
            }
        }
    }

    void Awake()
    {
        for(int i = 0; i < _particles.Length; ++i)
        {
            // Dictionary.Add throws on a duplicate name, so each sequence name must be unique.
            _map.Add(_particles[i].name, _particles[i]);
        }
    }

    public void Play(string name, Particule particule, Vector2 center, float radius)
    {
        // An unknown name throws KeyNotFoundException from the dictionary lookup.
        Play(_map[name], particule, center, radius);
    }
    public void Preload(string name, Particule particule)
    {
        _map[name].Preload(particule);
    }

    private void Play(RandomParticleInfo info, Particule particule, Vector2 center, float radius)
    {
        StartCoroutine(Actualize(info, particule, center, radius));

    }

    void OnDestroy()
    {
        StopAllCoroutines();
    }

    IEnumerator Actualize(RandomParticleInfo info, Particule particule, Vector2 center, float radius)
    {
        // Each Play re-initializes the shared info, even if another run of the same sequence is
        // still active.
        info.Init();

        float timeLeft = info.duration;
        int burstIndex = 0;
        while (timeLeft > 0)
        {
            float dt = PapierAMusique.I(info.mode).deltaTime;
            timeLeft -= dt;
            // nt is the elapsed fraction. For example, with duration 2 and 0.5 s elapsed, nt is
            // 0.25. On the last frame timeLeft is at or below 0, so nt reaches at least 1 and the
            // remaining bursts fire.
            float nt = 1f - timeLeft / info.duration;
            // Bursts must be sorted by time, because the scan stops at the first one not yet due.
            while (burstIndex < info.bursts.Length && info.bursts[burstIndex].time < nt)
            {
                if(!info.bursts[burstIndex].disable)
                    info.bursts[burstIndex].Play(particule, center, radius);
                burstIndex++;
            }
            yield return null;
        }
    }

}
