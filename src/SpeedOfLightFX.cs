/*
 * Plays a warp-speed starfield: a pool of trail-rendered stars scattered over the canvas, each
 * driven by its own coroutine that flies it outward and scales it up, then restarts from its spawn
 * point. The shared currentTime is the duration of one flight, and SpeedAnim eases it from 2 s
 * toward time over about a second, so the stars accelerate. OnEnable builds the pool once or
 * restores it, StartAnim launches everything, and EndAnim, also run on disable, stops every
 * tracked coroutine.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class SpeedOfLightFX : MonoBehaviour {
    public float time;
    float currentTime;
    public float distance;
    public GameObject prefab_star;
    public RectTransform canvas;
    public AnimationCurve curve = AnimationCurve.Linear(0, 0, 1, 1);
    public int nbElem = 100;

    List<TrailRenderer> stars = new List<TrailRenderer>();
    List<IEnumerator> anims = new List<IEnumerator>();
    List<Vector3> Pfroms = new List<Vector3>();
    List<Vector3> Sfroms = new List<Vector3>();
    IEnumerator speedAnim;

    void Init()
    {
        // The pool is built only on the first enable; later enables just put stars back at their
        // stored positions and scales.
        if (stars.Count == 0)
        {
            for (int i = 0; i < nbElem; i++)
            {
                GameObject go = Instantiate(prefab_star, Vector3.zero, Quaternion.identity);
                go.transform.SetParent(transform);
                stars.Add(go.GetComponent<TrailRenderer>());
                anims.Add(null);

                // Random point inside the canvas rect, centred on this object; kept in Pfroms so
                // every flight restarts from it.
                stars[i].transform.localPosition = new Vector3(Random.Range(-canvas.sizeDelta.x / 2, canvas.sizeDelta.x / 2), Random.Range(-canvas.sizeDelta.y / 2, canvas.sizeDelta.y / 2), 0);
                Pfroms.Add(stars[i].transform.localPosition);

                float scaleIni = Random.Range(0.2f, 1f);

                stars[i].transform.localScale = new Vector3(scaleIni, scaleIni, scaleIni);
                Sfroms.Add(stars[i].transform.localScale);
            }
        }
        else
        {
            for (int i = 0; i < stars.Count; i++)
            {
                stars[i].transform.localPosition = Pfroms[i];
                stars[i].transform.localScale = Sfroms[i];
            }
        }
    }

    void OnEnable()
    {
        Init();
    }
    void OnDisable()
    {
        EndAnim();
    }

    public void StartAnim()
    {
        currentTime = 1;
        // StartCoroutine runs SpeedAnim up to its first yield, which sets currentTime to 2 before
        // the star coroutines read it.
        speedAnim = SpeedAnim();
        StartCoroutine(speedAnim);

        for (int i = 0; i < stars.Count; i++)
        {
            IEnumerator anim = Anim(i, true);
            anims[i] = anim;
            StartCoroutine(anim);
        }
    }

    public void EndAnim()
    {
        // Coroutines still in their start delay are tracked too, so they stop as well.
        for (int i = 0; i < anims.Count; i++)
        {
            if (anims[i] != null)
            {
                StopCoroutine(anims[i]);
                anims[i] = null;
            }
        }
        if (speedAnim != null)
        {
            StopCoroutine(speedAnim);
            speedAnim = null;
        }
    }

    IEnumerator SpeedAnim()
    {
        float from = currentTime = 2;
        float to = time;

        float lerp = 0;
        while (lerp < 1)
        {
            // Advancing 1 per second makes the speed-up last about one second, after which
            // currentTime holds its last value.
            lerp += 1f * Time.deltaTime;

            currentTime = from + (to - from) * curve.Evaluate(lerp);

            yield return 0;
        }

        speedAnim = null;
    }

    IEnumerator Anim(int i, bool first)
    {
        Vector3 eltFrom = Pfroms[i];
        stars[i].transform.localPosition = eltFrom;
        Vector3 from = eltFrom;
        // Target is ten times the spawn offset, so stars move radially away from the centre, and
        // outer ones travel farther in the same time.
        Vector3 to = from * 10;

        float lerp = 0;
        float ToScale = 3;

        // The first flight grows from the stored scale to triple it; later flights grow from zero
        // to 3.
        Vector3 elsFrom = first ? Sfroms[i] : Vector3.zero;
        stars[i].transform.localScale = elsFrom;
        Vector3 sFrom = elsFrom;
        Vector3 sTo = first ? sFrom * 3 : new Vector3(ToScale, ToScale, ToScale);

        float delay = Random.Range(0, 0.5f);
        yield return new WaitForSeconds(delay);

        // The trail only shows during flight and is cleared before the jump back, so the return
        // leaves no streak.
        stars[i].time = 0.2f;

        while (lerp < 1)
        {
            // Flight lasts currentTime seconds: at 2 it takes 2 s, at a time of 0.5 it takes 0.5
            // s.
            lerp += (1f / currentTime) * Time.deltaTime;

            stars[i].transform.localPosition = from + (to - from) * curve.Evaluate(lerp);
            stars[i].transform.localScale = sFrom + (sTo - sFrom) * curve.Evaluate(lerp);

            yield return 0;
        }

        anims[i] = null;
        stars[i].time = 0;
        IEnumerator anim = Anim(i, false);
        // The new coroutine replaces the old one in anims so EndAnim can still stop the chain.
        anims[i] = anim;
        StartCoroutine(anim);
    }
}
