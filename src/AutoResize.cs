/*
 * Sizes a RectTransform once, also in the editor, from the screen size, a custom size or another
 * rect's size, each multiplied by ratio, and can then move it to a fraction of its new size. Only
 * the first size flag that is set applies; locked axes keep their current values.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AutoResize : MonoBehaviour {
    public RectTransform rect;
    public bool lockX;
    public bool lockY;
    public bool basedOnScreenSize;
    public bool basedOnCustomSize;
    public bool basedOnRectSize;
    public RectTransform baseRect;
    public RectTransform canvas;
    public float ratio = 1;
    public Vector2 customSize = Vector2.zero;
    public bool reposition;
    public Vector2 posTarget = Vector2.zero;
    bool inited;

    void OnEnable()
    {
        Resize();
    }
    public void Resize()
    {
        if (rect == null || (basedOnRectSize && baseRect == null))
        {
            return;
        }
        // inited makes this run once per component instance; later enables leave the rect alone.
        if (inited)
        {
            return;
        }

        
        if (basedOnScreenSize)
        {
            rect.sizeDelta = new Vector2(lockX ? rect.sizeDelta.x : Screen.width * ratio, lockY ? rect.sizeDelta.y : Screen.height * ratio);
        }
        else if (basedOnCustomSize)
        {
            rect.sizeDelta = new Vector2(lockX ? rect.sizeDelta.x : customSize.x * ratio, lockY ? rect.sizeDelta.y : customSize.y * ratio);
        }
        else if (basedOnRectSize)
        {
            Vector2 s = baseRect.sizeDelta;
            // With stretched anchors sizeDelta is relative to the parent, so a non-positive size
            // is completed with the canvas size: canvas 1080×1920 and baseRect (−40, −40) give
            // 1040×1880 before ratio.
            if(s.x <= 0 || s.y <= 0)
            {
                if (canvas != null)
                {
                    s = canvas.sizeDelta + baseRect.sizeDelta;
                }
            }
            rect.sizeDelta = new Vector2
                (
                lockX ? rect.sizeDelta.x : s.x*ratio,
                lockY ? rect.sizeDelta.y : s.y*ratio
                );
        }
        if (reposition)
        {
            // Position is a fraction of the new size: width 200 and posTarget.x 0.5 give x = 100.
            rect.anchoredPosition = new Vector2(
                lockX ? rect.anchoredPosition.x : rect.sizeDelta.x * posTarget.x,
                lockY ? rect.anchoredPosition.y : rect.sizeDelta.y * posTarget.y
                );
        }

        inited = true;
    }
}
