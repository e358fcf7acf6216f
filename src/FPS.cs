using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Debug frame-rate counter; the in-game Menu destroys it at start.
/// </summary>
public class FPS : MonoBehaviour {
    public Text txt;

    void Update() {
        if (Time.deltaTime > 0)
            txt.text = Mathf.RoundToInt(1f / Time.deltaTime) + " fps";
    }
}
