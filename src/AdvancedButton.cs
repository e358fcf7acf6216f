using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A Button that raises OnClickDisabled when tapped while not interactable, and ignores every tap
/// while its UI root is in a transition.
/// </summary>
public class AdvancedButton : Button {
    public UI ui;
    public UnityEvent OnClickDisabled = new UnityEvent();

    public override void OnPointerClick(PointerEventData eventData) {
        if (ui != null && ui.inAnim)
            return;
        if (!interactable) {
            if (IsActive())
                OnClickDisabled.Invoke();
            return;
        }
        base.OnPointerClick(eventData);
    }
}
