using UnityEngine;

/// <summary>
/// Keeps this object on the target (for example a slider handle) along the chosen axes.
/// </summary>
public class Follow : MonoBehaviour {
    public Transform target;
    public bool followX = true;
    public bool followY = false;

    public void UpdatePos() {
        Vector3 p = transform.position;
        if (followX) p.x = target.position.x;
        if (followY) p.y = target.position.y;
        transform.position = p;
    }
}
