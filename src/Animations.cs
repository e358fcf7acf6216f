/*
 * Runs a list of configurable tweens on transforms, UI images or UI texts while the component is
 * enabled. Each Anims entry drives its own coroutine, started from PlayAll and held in the entry's
 * c field, which StopAnim, StopAll and IsPlaying read. A finished Loop entry starts a fresh
 * coroutine into that same field. Entries flagged childDontMove get no coroutine: PlayAll only
 * raises haveChildUpdates, and Update then rewrites their target to fromV3 every frame. Enabling
 * the component plays everything and disabling it stops everything.
 */
using UnityEngine;
using System.Collections;
using System;

public class Animations : MonoBehaviour {

    #region Vars
    public Anims[] anims;

    /// <summary>
    /// Set by PlayAll when any entry uses childDontMove, and nothing in this class clears it, so
    /// once set Update keeps scanning the list.
    /// </summary>
    bool haveChildUpdates;
    #endregion

    #region Base
    private void OnEnable()
    {
        PlayAll();
    }
    private void OnDisable()
    {
        StopAll();
    }
    #endregion

    public void PlayAll()
    {
        for (int i = 0; i < anims.Length; i++)
        {
            if (anims[i].childDontMove)
            {
                haveChildUpdates = true;
            }
            else
            {
                // Stopping first keeps a repeated PlayAll, such as a re-enable, from leaving two
                // coroutines writing the same target while only the newer handle stays in c.
                anims[i].StopAnim(this);
                anims[i].PlayAnim(this);
            }
        }
    }
    public void StopAll()
    {
        for (int i = 0; i < anims.Length; i++)
        {
            anims[i].StopAnim(this);
        }
    }
    /// <summary>
    /// True while any entry holds a coroutine handle; PlayOne entries clear c when they finish,
    /// while a running Loop entry keeps one.
    /// </summary>
    public bool IsPlaying()
    {
        for (int i = 0; i < anims.Length; i++)
        {
            if (anims[i].c != null)
            {
                return true;
            }
        }

        return false;
    }

    private void Update()
    {
        if (!haveChildUpdates)
        {
            return;
        }
        for (int i = 0; i < anims.Length; i++)
        {
            if (anims[i].childDontMove)
            {
                // Pins the target in world space to fromV3, whereas the coroutine writes local
                // values; only Position and Rotation are handled here.
                anims[i].Update();
            }
        }
    }


    public enum AnimType
    {
        Position,
        Rotation,
        Scale,
        Alpha,
        Color,
    }
    public enum AnimMode
    {
        PlayOne,
        Loop,
    }

    [System.Serializable]
    public class Anims
    {
        public string name_;

        public AnimType type;
        public AnimMode mode;

        [Header("Anim Vector3")]
        public Transform targetT;
        public Vector3 fromV3;
        public Vector3 toV3;
        public bool lockX;
        public bool lockY;
        public bool lockZ;

        [Header("Anim Float/Color")]
        public UnityEngine.UI.Image targetI;
        public UnityEngine.UI.Text targetTxt;
        public float fromF;
        public float toF;
        public Color fromC;
        public Color toC;
        public bool lockR;
        public bool lockG;
        public bool lockB;
        public bool lockA;

        [Header("Anim Parameters")]

        public bool childDontMove;

        public bool useRandomTo;
        public bool toBasedOnFrom;
        public Vector2 randomTo;
        public bool useMinRandomTo;
        public bool useRandomToInCircle;
        public Vector2 minRandomTo;

        public float delay;
        public bool useDelayOnlyFirstTime;
        private bool delayAlreadyPlayed;
        public bool useRandomDelay;
        public Vector2 randomDelay;

        public float time;
        public bool useRandomTime;
        public Vector2 randomTime;

        /// <summary>
        /// Eases the 0..1 progress; the default linear curve gives plain interpolation.
        /// </summary>
        public AnimationCurve curve = AnimationCurve.Linear(0, 0, 1, 1);

        /// <summary>
        /// Handle of the running coroutine, null when idle; StopAnim needs it to stop the run.
        /// </summary>
        public IEnumerator c = null;
        /// <summary>
        /// When set, each finished run copies the reached target into the from value, so the next
        /// run starts where the last one ended and random targets are offset from it.
        /// </summary>
        public bool startWithLastTo;

        public void StopAnim(Animations a)
        {
            if (c != null)
            {
                a.StopCoroutine(c);
                c = null;
            }
        }
        public void Update()
        {
            switch (type)
            {
                case AnimType.Position: targetT.position = fromV3; break;
                case AnimType.Rotation: targetT.eulerAngles = fromV3; break;
                default: Debug.LogError("\"childDontMove\" doesn't work with type " + type); break;
            }
        }
        public void PlayAnim(Animations a)
        {
            // The assignment happens before StartCoroutine is called, so c already holds the
            // handle when the first step runs.
            a.StartCoroutine(c = Anim(a));
        }

        private IEnumerator Anim(Animations a)
        {
            // && binds tighter than ||, so a delay applies when a fixed nonzero delay is used, or
            // when random delay is on with a non-zero range vector.
            if (delay != 0 && !useRandomDelay || useRandomDelay && randomDelay != Vector2.zero)
            {
                // With useDelayOnlyFirstTime, only the first run of this entry waits; later loops
                // go straight to the tween because delayAlreadyPlayed stays true.
                if (!useDelayOnlyFirstTime || useDelayOnlyFirstTime && !delayAlreadyPlayed)
                {
                    if (useRandomDelay)
                    {
                        // The random value overwrites the delay field itself.
                        delay = UnityEngine.Random.Range(randomDelay.x, randomDelay.y);
                    }
                    yield return new WaitForSeconds(delay);
                    delayAlreadyPlayed = true;
                }
            }

            float lerp = 0;

            if(useRandomTo)
            {
                switch (type)
                {
                    case AnimType.Position:
                    case AnimType.Rotation:
                    case AnimType.Scale:
                        if (useMinRandomTo)
                        {
                            // Each unlocked axis has a 50% chance (Range(0, 100) yields 0..99) of
                            // drawing from the low band randomTo.x..minRandomTo.x or the high band
                            // minRandomTo.y..randomTo.y, leaving a gap around zero. With randomTo
                            // (-5, 5) and minRandomTo (-1, 1), an axis lands in -5..-1 or 1..5,
                            // then fromV3 is added when startWithLastTo or toBasedOnFrom is set.
                            toV3 = new Vector3(
                                lockX ? fromV3.x : UnityEngine.Random.Range(0, 100) < 50 ? UnityEngine.Random.Range(randomTo.x, minRandomTo.x) : UnityEngine.Random.Range(minRandomTo.y, randomTo.y),
                                lockY ? fromV3.y : UnityEngine.Random.Range(0, 100) < 50 ? UnityEngine.Random.Range(randomTo.x, minRandomTo.x) : UnityEngine.Random.Range(minRandomTo.y, randomTo.y),
                                lockZ ? fromV3.z : UnityEngine.Random.Range(0, 100) < 50 ? UnityEngine.Random.Range(randomTo.x, minRandomTo.x) : UnityEngine.Random.Range(minRandomTo.y, randomTo.y)
                                )
                                + (startWithLastTo || toBasedOnFrom ? fromV3 : Vector3.zero);
                        }
                        else if (useRandomToInCircle)
                        {
                            bool negatif = UnityEngine.Random.Range(0, 100) < 50;
                            // Picks a point on the circle of radius randomTo.y around the origin:
                            // x has a magnitude in randomTo.x..randomTo.y with a random sign, and
                            // y is the matching ±sqrt(r² − x²). With randomTo (0, 5) and x = 3, y
                            // is 4 or −4. Locks and the fromV3 offset are not applied here; z
                            // comes from fromV3.
                            float x = negatif ? UnityEngine.Random.Range(-randomTo.y, -randomTo.x) : UnityEngine.Random.Range(randomTo.x, randomTo.y);
                            negatif = UnityEngine.Random.Range(0, 100) < 50;
                            float y = Mathf.Sqrt(Mathf.Pow(randomTo.y, 2) - Mathf.Pow(x, 2)) * (negatif ? -1 : 1);
                            toV3 = new Vector3(x, y, fromV3.z);
                        }
                        else
                        {
                            // Each unlocked axis draws uniformly from randomTo.x..randomTo.y.
                            toV3 = new Vector3(
                            lockX ? fromV3.x : UnityEngine.Random.Range(randomTo.x, randomTo.y),
                            lockY ? fromV3.y : UnityEngine.Random.Range(randomTo.x, randomTo.y),
                            lockZ ? fromV3.z : UnityEngine.Random.Range(randomTo.x, randomTo.y)
                            )
                            + (startWithLastTo || toBasedOnFrom ? fromV3 : Vector3.zero);
                        }
                        break;
                    case AnimType.Alpha:
                        // Alpha and Color reuse the randomTo range, here as channel values.
                        toF = UnityEngine.Random.Range(randomTo.x, randomTo.y);
                        break;
                    case AnimType.Color:
                        toC = new Color(
                        lockR ? fromC.r : UnityEngine.Random.Range(randomTo.x, randomTo.y),
                        lockG ? fromC.g : UnityEngine.Random.Range(randomTo.x, randomTo.y),
                        lockB ? fromC.b : UnityEngine.Random.Range(randomTo.x, randomTo.y),
                        lockA ? fromC.a : UnityEngine.Random.Range(randomTo.x, randomTo.y)
                        )
                        + (startWithLastTo || toBasedOnFrom ? fromC : new Color(0, 0, 0, 0));
                        break;
                }
            }

            if (useRandomTime)
            {
                // The random duration overwrites the time field.
                time = UnityEngine.Random.Range(randomTime.x, randomTime.y);
            }

            while (lerp < 1)
            {
                // Progress advances by deltaTime / time each frame: with time 2 and frames of
                // about 0.0167 s, lerp grows about 0.0083 per frame and the tween lasts about 120
                // frames. The last frame can take lerp slightly past 1 before the loop exits.
                lerp += 1 / time * Time.deltaTime;
                switch (type)
                {
                    case AnimType.Position: targetT.localPosition = fromV3 + (toV3 - fromV3) * curve.Evaluate(lerp); break;
                    case AnimType.Rotation: targetT.localEulerAngles = fromV3 + (toV3 - fromV3) * curve.Evaluate(lerp); break;
                    case AnimType.Scale: targetT.localScale = fromV3 + (toV3 - fromV3) * curve.Evaluate(lerp); break;

                    case AnimType.Alpha:
                        if (targetI != null)
                        {
                            // Only alpha changes; the target's current RGB is kept. targetTxt is
                            // used whenever targetI is null.
                            targetI.color = new Color(targetI.color.r, targetI.color.g, targetI.color.b, fromF + (toF - fromF) * curve.Evaluate(lerp));
                        }
                        else
                        {
                            targetTxt.color = new Color(targetTxt.color.r, targetTxt.color.g, targetTxt.color.b, fromF + (toF - fromF) * curve.Evaluate(lerp));
                        }
                        break;

                    case AnimType.Color:
                        if (targetI != null)
                        {
                            targetI.color = fromC + (toC - fromC) * curve.Evaluate(lerp);
                        }
                        else
                        {
                            targetTxt.color = fromC + (toC - fromC) * curve.Evaluate(lerp);
                        }
                        break;

                }
                // Waits one frame between steps.
                yield return 0;
            }

            if (startWithLastTo)
            {
                switch (type)
                {
                    case AnimType.Position:
                    case AnimType.Rotation:
                    case AnimType.Scale:
                        fromV3 = toV3;
                        break;
                    case AnimType.Alpha:
                        fromF = toF;
                        break;
                    case AnimType.Color:
                        fromC = toC;
                        break;
                }
            }

            // Cleared before any restart so a PlayOne entry reads as stopped; a Loop entry stores
            // the new coroutine at once so StopAnim can still end the chain.
            c = null;
            if (mode == AnimMode.Loop)
            {
                a.StartCoroutine(c = Anim(a));
            }
        }
    }
}
