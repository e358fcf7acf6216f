/*
 * Fades an on-screen button and switches off its interactivity as the player's ship gets close to
 * it. InitPos turns the button width and canvas scale into distance thresholds. CheckDistance
 * reapplies them on enable and on each BoardEvent.positionNow event. isOnClick is set on pointer
 * down and cleared on mouse-button-up in Update.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InGameButton : MonoBehaviour, IPointerDownHandler {
    public bool isOnClick;
    public float distance = 6; // distance * button size to hide
    public float minInteractableMult = 1; // distance * button size to not interactable
    private float curDistance;
    private float maxDistance = 1; // distance * button size
    private float minDistanceAlpha = 0.1f; // 1/2 of button size
    private float minDistanceInteractable = 0.1f; // distance * button size to not interactable
    private Vector2 decalPivot;
    private RectTransform rect;
    public RectTransform canvas;
    private CanvasGroup cg;
    public float minAlpha = 0.1f;
    public bool autoSet_advBtn = true;
    private AdvancedButton advBtn;

    void OnEnable() {
        InitPos();
        if (cg != null) {
            cg.alpha = 1f;
        }
        BoardEvent.I.positionNow += CheckDistance;
        CheckDistance(Input.mousePosition);
    }

    void OnDisable() {
        if (BoardEvent.I)
            BoardEvent.I.positionNow -= CheckDistance;
    }

    private void Init() {
        if (rect == null) {
            rect = GetComponent<RectTransform>();
        }
        if (cg == null) {
            cg = GetComponent<CanvasGroup>();
        }
        if (advBtn == null) {
            advBtn = GetComponent<AdvancedButton>();
        }
    }

    public void InitPos() {
        Init();
        // Half the button width in world units. Width 100 at scale 0.01 gives 0.5; distance 6 then
        // gives maxDistance 3, and minInteractableMult 1 gives 0.5.
        minDistanceAlpha = rect.sizeDelta.x / 2 * canvas.localScale.x;
        maxDistance = minDistanceAlpha * distance;
        minDistanceInteractable = minDistanceAlpha * minInteractableMult;
        // Offset from the pivot to the rect centre, so distances are measured from the button's
        // centre.
        decalPivot = new Vector2(rect.sizeDelta.x * (rect.pivot.x - 0.5f), rect.sizeDelta.y * (rect.pivot.y - 0.5f)) * canvas.localScale.x;
    }

    void Update() {
        if (Input.GetMouseButtonUp(0) && isOnClick) {
            isOnClick = false;
        }
    }

    private void CheckDistance(Vector2 pos) {
        if (Player.Current == null)
            return;
        // The pos argument is ignored; only the player's position counts.
        curDistance = Vector2.Distance(Player.Current.transform.position, (Vector2)transform.position - decalPivot);
        if (cg != null) {
            if (curDistance >= maxDistance) {
                cg.alpha = 1f;
            }
            else if (curDistance >= minDistanceAlpha) {
                // Linear ramp from minAlpha to 1. With thresholds 0.5 and 3, minAlpha 0.1 and
                // distance 1.75, alpha is 0.1 + 0.9 / 2.5 × 1.25 = 0.55.
                cg.alpha = minAlpha + ((1f - minAlpha) / (maxDistance - minDistanceAlpha)) * (curDistance - minDistanceAlpha);
            }
            else {
                cg.alpha = minAlpha;
            }
        }
        if (advBtn != null && autoSet_advBtn) {
            // Interactable is written only when its value would change.
            if (curDistance < minDistanceInteractable && advBtn.interactable) {
                advBtn.interactable = false;
            }
            else if (curDistance >= minDistanceInteractable && !advBtn.interactable) {
                advBtn.interactable = true;
            }

        }
    }

    public void OnPointerDown(PointerEventData eventData) {
        // Multi-touch presses and presses too near the ship are ignored.
        if (Input.touchCount <= 1 && curDistance > minDistanceAlpha) {
            // Presses are also dropped while the button's ui is in an animation.
            if (advBtn == null || advBtn.ui == null || !advBtn.ui.inAnim) {
                isOnClick = true;
            }
        }
    }
}
