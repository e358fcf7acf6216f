/*
 * Copies the RectTransform's sizeDelta into the LayoutElement's min and preferred sizes, as chosen
 * by the four flags. It runs once in Awake and, because of ExecuteInEditMode, on every Update
 * while editing, but not on Update in play mode.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class UpdateLayoutElement_WithAspectRatioFitter : MonoBehaviour
{
    //------------
    LayoutElement layout;
    RectTransform rect;

    //------------
    public bool autoSetMinWidth;
    public bool autoSetMinHeight;
    public bool autoSetPreferedWidth;
    public bool autoSetPreferedHeight;

    //------------
    void Init()
    {
        // Both components must be on this GameObject; Init is retried by AutoSet while layout is
        // still null.
        layout = GetComponent<LayoutElement>();
        rect = GetComponent<RectTransform>();
    }
    void Awake()
    {
        this.AutoSet();
    }

    //------------
    void Update()
    {
        if (Application.isPlaying)
            return;

        this.AutoSet();
    }

    //------------
    public void AutoSet()
    {
        if (layout == null) this.Init();

        // sizeDelta equals the rect's actual size only when its anchors meet at one point.
        if (autoSetMinWidth)
            layout.minWidth = rect.sizeDelta.x;
        if (autoSetMinHeight)
            layout.minHeight = rect.sizeDelta.y;
        if (autoSetPreferedWidth)
            layout.preferredWidth = rect.sizeDelta.x;
        if (autoSetPreferedHeight)
            layout.preferredHeight = rect.sizeDelta.y;
    }
}
