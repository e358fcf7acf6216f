using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The lives HUD: one icon per ship of the run, in ship order. A lost ship's icon is greyed out.
/// UsedExtraLife allows a single continue per run.
/// </summary>
public class PlayerLifes : MonoBehaviour {

    static PlayerLifes I_;
    public static PlayerLifes I {
        get {
            if (!I_) I_ = FindObjectOfType<PlayerLifes>();
            return I_;
        }
    }

    public static bool UsedExtraLife { get; set; }

    /// <summary>One icon per ship (Player.indice order).</summary>
    public Image[] lifes;
    /// <summary>Width of one icon in the HUD.</summary>
    public float iconSize = 40f;
    public Color aliveColor = Color.white;
    public Color lostColor = new Color(1f, 1f, 1f, 0.25f);

    /// <summary>Width taken by the icons shown.</summary>
    public float currentSize {
        get {
            int n = 0;
            foreach (Image life in lifes)
                if (life.gameObject.activeSelf) n++;
            return n * iconSize;
        }
    }

    public void ResetLifes() {
        int config = Data.I.pref_currentConfig.val;
        int[] ships = { Data.I.pref_configMain1[config], Data.I.pref_configMain2[config], Data.I.pref_configMain3[config] };
        for (int i = 0; i < lifes.Length; i++) {
            lifes[i].gameObject.SetActive(true);
            lifes[i].sprite = Data.I.Lib.GetShip(ships[i]);
            lifes[i].color = aliveColor;
        }
    }

    public void OnKill(int shipIndex) {
        lifes[shipIndex].color = lostColor;
    }

    /// <summary>A continue brings back the current ship flying weaponIndex; the others stay lost.</summary>
    public void AddLife(int weaponIndex) {
        Image life = lifes[Player.Current.indice];
        life.sprite = Data.I.Lib.GetShip(weaponIndex);
        life.color = aliveColor;
    }
}
