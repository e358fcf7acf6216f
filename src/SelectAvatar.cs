/*
 * Shows one avatar button as locked or unlocked, based on the saved avatar data. When clicked, it
 * either shows the locked message or hands the avatar to TopUI for selection. Go_SelectAvatar
 * tells the two states apart by the button sprite, so UpdateState must have run first.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectAvatar : MonoBehaviour
{
    public RouletteShop.ItemConfig config;
    private Sprite baseBtnImg;
    private Color baseColor;
    private Material baseMat;
    public Image btnImg;
    public Image img;
    public GameObject icn_lock;
    public GameObject currentActif;
    public AdvancedButton advBtn;

    public void UpdateState()
    {
        // The button's own sprite, colour and material are captured once, so unlocking can restore
        // them after the lock look was applied.
        if (baseBtnImg == null)
        {
            baseBtnImg = btnImg.sprite;
            baseColor = btnImg.color;
            baseMat = btnImg.material;
        }

        if (Data.I.pref_avatars[config.itemID] <= 0)
        {
            btnImg.sprite = Data.I.Lib.GetLock();
            icn_lock.SetActive(true);
            btnImg.color = Color.white;
            btnImg.material = null;

            img.enabled = false;
            currentActif.SetActive(false);
        }
        else
        {
            btnImg.sprite = baseBtnImg;
            icn_lock.SetActive(false);
            btnImg.color = baseColor;
            btnImg.material = baseMat;

            img.enabled = true;
            img.sprite = Data.I.Lib.GetAvatar(config.itemID);

            // The active marker shows only on the avatar that matches the saved current avatar.
            currentActif.SetActive(config.itemID == Data.I.pref_currentAvatar.val);
        }
    }

    public void Go_SelectAvatar()
    {
        if (btnImg.sprite == Data.I.Lib.GetLock())
        {
            //Not unlocked
            MainMenu.I.helpButton.ClickHelp(TextManager.translate["res_locked"].Replace("%1s", TextManager.translate["res_avatar"]));
        }
        else
        {
            // D3 pads the ID to three digits, so avatar 7 is tracked as SelectAvatar/007.
            PluginScript.Instance.track("SelectAvatar/" + config.itemID.ToString("D3"));
            TopUI.I.currentProposition = config.itemID;
            TopUI.I.ReposCrossSelect(transform);
            TopUI.I.Select();
        }
    }
}
