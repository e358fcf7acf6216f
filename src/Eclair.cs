using UnityEngine;

/// <summary>
/// Lightning effect drawn from origin: it stays on the origin object while active.
/// </summary>
public class Eclair : MonoBehaviour {
    public GameObject origin { get; set; }

    void LateUpdate() {
        if (origin) transform.position = origin.transform.position;
    }
}
