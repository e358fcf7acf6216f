using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The help/info popup: ClickHelp shows it with a text, Close hides it.
/// </summary>
public class HelpButton : MonoBehaviour {
    public GameObject popup;
    public Text txt;

    public void ClickHelp(string text) {
        txt.text = text;
        popup.SetActive(true);
    }

    public void Close() {
        popup.SetActive(false);
    }
}
