using System.Collections;
using UnityEngine;

/// <summary>
/// The shield help item, on the object HelpItems activates (items[1]). Enabling it raises the
/// shield on the current ship. While protecting, the ship cannot die; the first hit breaks an
/// active shield, which keeps protecting for breakTime seconds and then goes away.
/// </summary>
public class BonusShield : MonoBehaviour {
    public float breakTime = 1f;

    public bool protecting { get; private set; }
    public bool active { get; private set; }

    void OnEnable() {
        protecting = true;
        active = true;
        OnPlayerSwitch();
    }

    void OnDisable() {
        protecting = false;
        active = false;
    }

    void Update() {
        OnPlayerSwitch();
    }

    /// <summary>Follows the current ship.</summary>
    public void OnPlayerSwitch() {
        if (Player.Current != null)
            transform.position = Player.Current.transform.position;
    }

    public void OnBreak() {
        active = false;
        StartCoroutine(Breaking());
    }

    IEnumerator Breaking() {
        yield return new WaitForSeconds(breakTime);
        Stop();
    }

    public void Stop() {
        protecting = false;
        active = false;
        gameObject.SetActive(false);
    }
}
