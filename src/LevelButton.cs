using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A level node on the map, next to its AdvancedButton. Shows its number and the locked, boss and
/// last-reached marks; a tap opens the pre-level popup.
/// </summary>
public class LevelButton : MonoBehaviour {
    public bool isLastLevel;
    public bool isBoosLevel;
    public int levelID;
    public int planetID;
    public bool locked;

    public Text txt_level;
    public GameObject icn_lock;
    public GameObject icn_boss;
    public GameObject icn_last;

    void Awake() {
        GetComponent<AdvancedButton>().onClick.AddListener(Click);
    }

    public void UpdateState() {
        txt_level.text = (levelID + 1).ToString();
        icn_lock.SetActive(locked);
        icn_boss.SetActive(isBoosLevel);
        icn_last.SetActive(isLastLevel);
        GetComponent<AdvancedButton>().interactable = !locked;
    }

    void Click() {
        LevelSelector.I.ClickLevel(planetID, levelID);
    }
}
