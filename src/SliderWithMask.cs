/*
 * Turns a Slider into a control that snaps to nbPos evenly spaced stops. Pressing stops any snap
 * animation; releasing animates AutoMove toward the nearest stop and calls UpdatePos. UpdatePos
 * moves the value out of any locked range and turns it into positionID. It then fires callback,
 * either at once or, with callBackOnEndAnim, when the animation ends. Finally it fades the arrows
 * near the ends or next to locks and refreshes the Follow children. Init runs lazily from OnEnable
 * or ReposSlider, before anything uses the cached arrays.
 */
using System.Collections.Generic;
using System.Collections;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SliderWithMask : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    private Follow[] follows;
    private AutoResize[] autoResizes;
    public Slider slider;
    IEnumerator anim;
    public RectTransform arrowLeft, arrowRight;
    Image[] _arrowsLeft, _arrowsRight;
    public int positionID;
    public int startPos;
    public Button.ButtonClickedEvent callback;
    public AnimationCurve curve = AnimationCurve.Linear(0, 0, 1, 1);
    public float autoRepositionSpeed = 0.25f;
    public int nbPos = 3;

    public bool callBackOnEndAnim;
    public bool AutoCall_ReposSlider = true;

    /// <summary>
    /// Each entry is an open range (x, y) of slider values the slider is pushed out of.
    /// </summary>
    public List<Vector2> lockValues = new List<Vector2>(); // used to lock values, and change current pos
    int currentPos = -1;

    void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
    {
        StopAnim();
    }

    void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
    {
        StopAnim();

        // With nbPos 3 the stops are 0, 0.5 and 1. A value of 0.6 falls inside (0.25, 0.75), so it
        // animates to 0.5. A value exactly on a boundary such as 0.25 matches no stop and does not
        // animate.
        for (int i = 0; i < nbPos; i++)
        {
            if (slider.value > (i - 0.5f) / (nbPos - 1) && slider.value < (i + 0.5f) / (nbPos - 1))
            {
                StartCoroutine(anim = AutoMove(slider.value, (float)i / (float)(nbPos - 1)));
                break;
            }
        }

        UpdatePos();
    }

    private void Init()
    {
        follows = slider.GetComponentsInChildren<Follow>(true);
        autoResizes = slider.GetComponentsInChildren<AutoResize>(true);

        positionID = startPos;

        _arrowsLeft = arrowLeft.GetComponentsInChildren<Image>();
        _arrowsRight = arrowRight.GetComponentsInChildren<Image>();

        inited = true;
    }

    private void OnEnable()
    {
        if (!this.inited) this.Init();

        if (!this.AutoCall_ReposSlider) return;
        this.ReposSlider();
    }

    private void OnDisable()
    {
        this.StopAnim();
    }

    bool inited = false;

    public void ReposSlider()
    {
        if (!this.inited) this.Init();

        // Maps positionID back to a value. AutoResize and Follow children are refreshed before
        // UpdatePos reads the value.
        this.slider.value = (float)(this.positionID) / (float)(nbPos - 1);

        for (int i = 0; i < autoResizes.Length; i++)
            autoResizes[i].Resize();
        for (int i = 0; i < follows.Length; i++)
            follows[i].UpdatePos();

        this.waitReposSlider = false;

        UpdatePos();
    }

    bool waitReposSlider = false;

    public void UpdatePos()
    {
        if (waitReposSlider) return;

        // The value moves to the nearer end of the first range that holds it, unless that end is
        // at or beyond 0 or 1; then it takes the other end. For lock (0, 0.3), a value of 0.1
        // becomes 0.3.
        for (int l = 0; l < lockValues.Count; l++)
        {
            if (slider.value > lockValues[l].x && slider.value < lockValues[l].y)
            {
                if (Mathf.Abs(slider.value - lockValues[l].x) <= Mathf.Abs(slider.value - lockValues[l].y))
                    slider.value = lockValues[l].x <= 0 ? lockValues[l].y : lockValues[l].x;
                else
                    slider.value = lockValues[l].y >= 1 ? lockValues[l].x : lockValues[l].y;

                break;
            }
        }

        // Rounds to the nearest stop: with nbPos 3, a value of 0.7 gives 1.4 + 0.5 = 1.9, which
        // becomes 1.
        this.currentPos = (int)(slider.value * (nbPos - 1) + 0.5f);

        // Fires only when the stop actually changes, and not here when callBackOnEndAnim defers it
        // to AutoMove.
        if (currentPos != this.positionID)
        {
            this.positionID = this.currentPos;
            if (callback != null && !callBackOnEndAnim) callback.Invoke();
        }
        // arrows
        float lenghtOfOneStep = 1f / ((float)(nbPos - 1));

        float lockValue_x = 0;
        float lockValue_y = 1f;

        // Finds the highest lock end below the value and the lowest lock start above it, bounding
        // the usable range around the value for the arrows.
        for (int i = 0; i < lockValues.Count; i++)
        {
            if (lockValues[i].y > lockValue_x && lockValues[i].y <= slider.value)
                lockValue_x = lockValues[i].y;
            if (lockValues[i].x < lockValue_y && lockValues[i].x >= slider.value)
                lockValue_y = lockValues[i].x;
        }

        // Left arrow alpha is twice the distance from 0 or from the lower lock edge, measured in
        // steps. With nbPos 3 (step 0.5), a value of 0.2 gives 0.8. Otherwise the colour is reset
        // to opaque white.
        if (slider.value < lenghtOfOneStep || slider.value < lockValue_x + lenghtOfOneStep)
        {
            float w = ((slider.value < lenghtOfOneStep) ? slider.value : slider.value - lockValue_x) / lenghtOfOneStep * 2;
            for (int i = 0; i < _arrowsLeft.Length; i++)
                _arrowsLeft[i].color = new Color(_arrowsLeft[i].color.r, _arrowsLeft[i].color.g, _arrowsLeft[i].color.b, w);
        }
        else
        {
            for (int i = 0; i < _arrowsLeft.Length; i++)
                _arrowsLeft[i].color = Color.white;
        }

        // Mirrors the left-arrow rule, using the distance to 1 or to the next lock start.
        if (slider.value > 1f - lenghtOfOneStep || slider.value > lockValue_y - lenghtOfOneStep)
        {
            float w = ((slider.value > 1f - lenghtOfOneStep) ? 1f - slider.value : lockValue_y - slider.value) / lenghtOfOneStep * 2;
            for (int i = 0; i < _arrowsRight.Length; i++)
                _arrowsRight[i].color = new Color(_arrowsRight[i].color.r, _arrowsRight[i].color.g, _arrowsRight[i].color.b, w);
        }
        else
        {
            for (int i = 0; i < _arrowsRight.Length; i++)
                _arrowsRight[i].color = Color.white;
        }

        for (int i = 0; i < follows.Length; i++)
            follows[i].UpdatePos();
    }

    void StopAnim()
    {
        if (anim != null)
        {
            StopCoroutine(anim);
            anim = null;
        }
    }

    /// <summary>
    /// lerp advances by deltaTime divided by autoRepositionSpeed, so the default 0.25 takes about a
    /// quarter second, shaped by curve.
    /// </summary>
    IEnumerator AutoMove(float from, float to)
    {
        float lerp = 0;

        while (lerp < 1)
        {
            lerp += (1f / autoRepositionSpeed) * Time.deltaTime;
            slider.value = from + (to - from) * curve.Evaluate(lerp);

            yield return 0;
        }

        // Reached only if StopAnim did not cancel the animation first, for example through a press
        // or OnDisable.
        if (callback != null && callBackOnEndAnim) callback.Invoke();

        anim = null;
    }

    /// <summary>
    /// Also makes id the new startPos. The callback fires directly when the stop changes, even when
    /// callBackOnEndAnim is set.
    /// </summary>
    public void SetPositionID(int id)
    {
        this.waitReposSlider = true;

        int previous = this.positionID;

        this.startPos = this.positionID = id;

        this.ReposSlider();

        if (previous != this.positionID && callback != null)
            callback.Invoke();
    }

    public int GetPositionID()
    {
        return this.positionID;
    }
}
