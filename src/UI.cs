using UnityEngine;

/// <summary>
/// The UI root (the canvas). Knows its height and whether a transition is running, so buttons can
/// ignore taps during it.
/// </summary>
public class UI : MonoBehaviour {

    float busyUntil = -1f;

    /// <summary>Height of the root rect in canvas units.</summary>
    public float height {
        get { return ((RectTransform)transform).rect.height; }
    }

    public bool inAnim {
        get { return Time.time < busyUntil; }
    }

    /// <summary>Marks the UI busy for the given seconds, extending a longer running mark.</summary>
    public void animateFor(float seconds) {
        busyUntil = Mathf.Max(busyUntil, Time.time + seconds);
    }
}
