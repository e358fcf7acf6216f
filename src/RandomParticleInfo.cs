/*
 * An asset describing a particle effect as a list of bursts, each placed at a 0..1 time. A burst's
 * Play draws a count between minCount and maxCount inclusive. It then emits that many particles
 * through its EmitParticles, each at a point inside or on a circle, with a random scale and speed.
 * Init sorts the bursts by time only once, and Preload calls it before preloading every burst's
 * particles.
 */
using System;
using UnityEngine;

[Serializable]
public class RandomParticleInfo : ScriptableObject
{
    public string name;
    public float duration;
    public PapierAMusique.Mode mode;
    public Burst[] bursts = new Burst[0];

    [Serializable]
    public struct Burst
    {
        public bool disable;
        public EmitParticles particles;
        public int minCount;
        public int maxCount;
        public Vector2 minMaxScale;
        public Vector2 minMaxSpeed;

        public bool extrimities;

        [Range(0, 1)]
        public float radiusRatio;
        [Range(0, 1)]
        public float time;
        public AnimationCurve globalScale;

        public void Play(Particule particule, Vector2 center, float radius)
        {
            // The int Random.Range excludes its max, hence the + 1: minCount 2 and maxCount 4 give
            // 2, 3 or 4.
            int count = UnityEngine.Random.Range(minCount, maxCount + 1);
            for (int i = 0; i < count; ++i)
            {
                float s = UnityEngine.Random.Range(minMaxScale.x, minMaxScale.y);
                float r = 1f / UnityEngine.Random.Range(minMaxSpeed.x, minMaxSpeed.y);
                var p = ShootInCircle(center, radius, extrimities, i, count);
                particles.ScaledEmit(particule, p, r, s, globalScale);
            }
        }
        static Vector2 ShootInCircle(Vector2 center, float radius, bool extrimities, int index, int count)
        {
            if (!extrimities)
                return RandomInCircle(center, radius);
            // With extrimities, particles are spaced evenly on the circle's edge by index: count 4
            // puts them at 0, 90, 180 and 270 degrees.
            float r = index * 2 * Mathf.PI / count;
            float x = center.x + radius * Mathf.Cos(r);
            float y = center.y + radius * Mathf.Sin(r);
            return new Vector2(x, y);
        }

        static Vector2 RandomInCircle(Vector2 center, float radius)
        {
            float angle = 2 * Mathf.PI * UnityEngine.Random.value;
            float distance = UnityEngine.Random.value * radius;
            float x = center.x + distance * Mathf.Cos(angle);
            float y = center.y + distance * Mathf.Sin(angle);
            return new Vector2(x, y);
        }

    }

    bool _sorted = false;
    public void Init()
    {
        if (_sorted)
            return;
        _sorted = true;
        Array.Sort(bursts, (a, b) => a.time.CompareTo(b.time));
    }
    public void Preload(Particule particule)
    {
        Init();
        for(int i = 0; i < bursts.Length; ++i)
        {
            bursts[i].particles.Preload(particule);
        }
    }
}
