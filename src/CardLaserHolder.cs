using UnityEngine;

/// <summary>
/// On a laser-ship card: keeps the laser previews under laserHolder in demo mode and fitted to the
/// card width.
/// </summary>
public class CardLaserHolder : MonoBehaviour {
    public Transform laserHolder;

    float width = -1;

    /// <summary>Refits the lasers (new ones included) to the last width given.</summary>
    public void Reset() {
        foreach (plasmaSize laser in laserHolder.GetComponentsInChildren<plasmaSize>(true)) {
            laser.demo = true;
            if (width != -1)
                laser.FixRatio(width);
        }
    }

    public void forceWidth(float w) {
        width = w;
        Reset();
    }
}
