using System;
using UnityEngine;

/// <summary>
/// Tells listeners where the ship is (world position, which is screen space on the UI canvas) each
/// time the touch controller moves it.
/// </summary>
public class BoardEvent : MonoBehaviour {

    static BoardEvent I_;
    public static BoardEvent I {
        get {
            if (!I_) I_ = FindObjectOfType<BoardEvent>();
            return I_;
        }
    }

    public event Action<Vector2> positionNow;

    public void Move(Vector2 position) {
        if (positionNow != null) positionNow(position);
    }
}
