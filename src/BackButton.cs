using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Put on a panel: while the panel is active it sits on the stack of open panels (top = last).
/// </summary>
public class BackButton : MonoBehaviour {
    public static List<BackButton> stack = new List<BackButton>();

    void OnEnable() {
        stack.Remove(this);
        stack.Add(this);
    }

    void OnDisable() {
        stack.Remove(this);
    }
}
