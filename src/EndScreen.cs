using System;
using UnityEngine;

/// <summary>
/// End-of-game screen shown after the last level; closing it runs the action given to Display.
/// </summary>
public class EndScreen : MonoBehaviour {
    Action next;

    public void Display(Action next) {
        this.next = next;
        gameObject.SetActive(true);
    }

    /// <summary>Called by the screen's button.</summary>
    public void Close() {
        gameObject.SetActive(false);
        Action n = next;
        next = null;
        if (n != null) n();
    }
}
