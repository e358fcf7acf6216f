using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Panel animator. When the panel is enabled each anim plays its enter (if its Active allows In);
/// when it is disabled each plays its exit (if Active allows Out). Exits are applied at once, since
/// a disabled panel cannot run a tween. DontPlayFirstEnable skips the next enter once.
/// </summary>
public class Pan : MonoBehaviour {

    public enum Transition { Disable, FadeOut, MoveToLeft, MoveToRight, MoveToTop, MoveToBottom }
    public enum Active { In, Out, InOut }

    /// <summary>
    /// One tween. Disable shows toDisable on enter and hides it on exit. FadeOut fades canvasGroup
    /// in on enter and out on exit. MoveTo* slides the panel in from startPos (x for Left/Right, y
    /// for Top/Bottom, relative to its place; 0 means one panel size toward the named side).
    /// </summary>
    [Serializable]
    public class Anim {
        public Transition mode;
        public Active active = Active.InOut;
        public float startPos;
        public GameObject toDisable;
        public CanvasGroup canvasGroup;
    }

    public bool DontPlayFirstEnable;
    public float duration = 0.25f;
    public List<Anim> anim = new List<Anim>();

    RectTransform rt;
    Vector2 basePos;
    IEnumerator playing;

    void Awake() {
        rt = GetComponent<RectTransform>();
        basePos = rt.anchoredPosition;
    }

    void OnEnable() {
        if (DontPlayFirstEnable) {
            DontPlayFirstEnable = false;
            return;
        }
        StartCoroutine(playing = Enter());
    }

    void OnDisable() {
        if (playing != null) {
            StopCoroutine(playing);
            playing = null;
        }
        rt.anchoredPosition = basePos;
        for (int i = 0; i < anim.Count; i++) {
            Anim a = anim[i];
            if (a.active == Active.In)
                continue;
            if (a.mode == Transition.Disable && a.toDisable != null)
                a.toDisable.SetActive(false);
            else if (a.mode == Transition.FadeOut && a.canvasGroup != null)
                a.canvasGroup.alpha = 0;
        }
    }

    bool plays(Anim a) {
        return a.active != Active.Out;
    }

    Vector2 offset(Anim a) {
        Vector2 size = rt.rect.size;
        switch (a.mode) {
            case Transition.MoveToLeft: return new Vector2(a.startPos != 0 ? a.startPos : -size.x, 0);
            case Transition.MoveToRight: return new Vector2(a.startPos != 0 ? a.startPos : size.x, 0);
            case Transition.MoveToTop: return new Vector2(0, a.startPos != 0 ? a.startPos : size.y);
            case Transition.MoveToBottom: return new Vector2(0, a.startPos != 0 ? a.startPos : -size.y);
        }
        return Vector2.zero;
    }

    IEnumerator Enter() {
        Vector2 from = Vector2.zero;
        for (int i = 0; i < anim.Count; i++) {
            Anim a = anim[i];
            if (!plays(a))
                continue;
            if (a.mode == Transition.Disable && a.toDisable != null)
                a.toDisable.SetActive(true);
            else if (a.mode == Transition.FadeOut && a.canvasGroup != null)
                a.canvasGroup.alpha = 0;
            else
                from += offset(a);
        }
        float t = 0;
        while (t < 1) {
            t = duration > 0 ? Mathf.Clamp01(t + Time.deltaTime / duration) : 1;
            rt.anchoredPosition = basePos + from * (1 - t);
            for (int i = 0; i < anim.Count; i++) {
                Anim a = anim[i];
                if (plays(a) && a.mode == Transition.FadeOut && a.canvasGroup != null)
                    a.canvasGroup.alpha = t;
            }
            if (t < 1)
                yield return null;
        }
        playing = null;
    }
}
