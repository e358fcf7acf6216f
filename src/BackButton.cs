using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Put on a panel: while the panel is active it sits on the stack of open panels (top = last).
/// The device Back key (Back()) runs the top panel's onBack.
/// </summary>
public class BackButton : MonoBehaviour {
    public static List<BackButton> stack = new List<BackButton>();

    public UnityEvent onBack = new UnityEvent();

    void OnEnable() {
        stack.Remove(this);
        stack.Add(this);
    }

    void OnDisable() {
        stack.Remove(this);
    }

    public static void Back() {
        if (stack.Count == 0)
            return;
        stack[stack.Count - 1].onBack.Invoke();
    }
}
