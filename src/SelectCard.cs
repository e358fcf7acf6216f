/*
 * Renders one weapon card (ship, active or passive) from saved progress: lock state, artwork or
 * preview, rarity colours, tier stars, level badge and, in preview mode, a card-count gauge.
 * UpdateState is the single entry point, and its mode flags pick the variant: isPrevisu shows an
 * animated icon and gauge, isStaticPrevisu a static icon plus upgrade markers, and isSimpleCard
 * never locks and clamps tiers. Clicks go through OnClick_ShipSelector, which either flags the
 * loadout slot already holding this item or copies the item into MainMenu's selected card. Width
 * and badge sizing also rerun on the first LateUpdate after each enable.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectCard : MonoBehaviour
{
    [Header("Weapon Data")]
    public Data.WeaponType weaponType;
    public int itemID;

    [Header("Set Card")]
    public Image img_cardBG;
    public Image weaponBord;
    public Color[] weaponsColor;
    public Color[] elemsColor;
    public Text txt_level;
    public RectTransform starsHolder;
    /// <summary>
    /// The value -1 marks the stars holder base anchors as not yet captured. UpdateState reads them
    /// from the layout on its first call.
    /// </summary>
    private float anchorMinStarsBaseY = -1;
    private float anchorMaxStarsBaseY = -1;
    /// <summary>
    /// These fixed star anchors are used by every card that is not a ship.
    /// </summary>
    private float anchorMinStarsActifY = 0.02f;
    private float anchorMaxStarsActifY = 0.102f;

    public GameObject icn_lock;
    public GameObject icn_used_ship;
    public GameObject icn_used_actifs;
    public Image[] stars;

    //Gauge
    public Image[] gaugeElems;
    public Slider gaugeSlider;
    public Text txt_exp;

    public RectTransform pastilleLevel;

    //Preview
    public GameObject cardPrevisuContent;
    public Image ship;
    public WeaponIcon weaponIcon;

    //Static Preview
    public GameObject cardStaticPrevisuContent;
    public WeaponStaticIcon weaponStaticIcon;

    //Actifs
    public Image cardContent;

    //Laser
    public Transform laserHolder;
    /// <summary>
    /// Records the weapon whose laser tier prefabs currently sit under laserHolder. A value of -1
    /// means none have been built yet.
    /// </summary>
    private int laserItemID = -1;

    //Other
    public GameObject gauge;
    public AdvancedButton advBtn;
    public SelectCard swapWithMe;

    public Image pastilleMain;
    public Image pastilleActive;

    [Header("Switch mode")]
    public bool isPrevisu;
    public bool isStaticPrevisu;
    public bool isSimpleCard;
    public bool showNextTransfo;
    public bool forceMyWidth;

    public CardLaserHolder clh;

    /// <summary>
    /// Set on enable so that the next LateUpdate reruns the sizing once.
    /// </summary>
    private bool onEnable;

    public void UpdateState(Data.WeaponType type, int id)
    {
        if (anchorMinStarsBaseY == -1)
        {
            anchorMinStarsBaseY = starsHolder.anchorMin.y;
            anchorMaxStarsBaseY = starsHolder.anchorMax.y;
        }

        weaponType = type;
        itemID = id;
        // A negative ID or tier counts as locked, but simple cards ignore that rule and always
        // render.
        bool locked = (itemID < 0 || Data.GetItemTiers(type, id) < 0) && !isSimpleCard;

        if (!locked)
        {
            //Weapon
            if (weaponType == Data.WeaponType.Ship)
            {
                //Weapon
                if (GameLib.I.l_weapons[itemID].tiers.Count > 0)
                {
                    //Icon
                    if (isPrevisu)
                    {
                        weaponIcon.gameObject.SetActive(true);
                        cardPrevisuContent.SetActive(true);
                        cardStaticPrevisuContent.SetActive(false);

                        //Icon
                        int tier = Data.GetItemTiers(weaponType, itemID);
                        // Reset runs only when the weapon or tier differs, so repeated refreshes
                        // of the same card leave the icon as it is.
                        if (weaponIcon.weaponIndex != itemID || weaponIcon.tierIndex != tier)
                        {
                            weaponIcon.weaponIndex = itemID;
                            weaponIcon.tierIndex = tier;
                            weaponIcon.Reset();
                        }
                    }
                    else
                    {
                        weaponIcon.gameObject.SetActive(false);
                        cardPrevisuContent.SetActive(false);
                    }

                    if (isStaticPrevisu)
                    {
                        // The static icon is rebuilt only for simple cards or when it has no
                        // particle effect. Otherwise the existing icon is kept.
                        if (isSimpleCard || weaponStaticIcon.particule_FX == null)
                        {
                            // Static previews clamp the shown tier to 0..maxTransfoItem so the
                            // next-transformation view never goes out of range.
                            int tier = Data.GetItemTiers(weaponType, itemID) + (showNextTransfo ? 1 : 0);
                            // For example, a tier of -1 shows tier 0 with showNextTransfo off, and
                            // -1 + 1 also shows tier 0 with it on.
                            if (tier < 0)
                                tier = 0;
                            if (tier > Data.maxTransfoItem)
                                tier = Data.maxTransfoItem;
                            if (weaponStaticIcon.weaponIndex != itemID || weaponStaticIcon.tierIndex != tier)
                            {
                                weaponStaticIcon.weaponIndex = itemID;
                                weaponStaticIcon.tierIndex = tier;
                                weaponStaticIcon.Reset();
                            }
                        }

                        weaponStaticIcon.gameObject.SetActive(true);
                        cardStaticPrevisuContent.SetActive(true);
                    }

                    // The laser holder is used only by weapons with an empty tiers list, so it is
                    // hidden here.
                    if (laserHolder.gameObject.activeSelf)
                    {
                        laserHolder.gameObject.SetActive(false);
                    }
                }
                else
                {
                    // This branch handles a weapon with no tiers entries, which is drawn through
                    // its tiersLaser prefabs instead.
                    int tier = Data.GetItemTiers(weaponType, itemID) + (showNextTransfo ? 1 : 0);
                    // Laser prefabs, one per tier, are instantiated once per laser weapon; later
                    // calls for the same weapon just toggle which child is visible.
                    if ((laserHolder.childCount == 0 || laserItemID != itemID) && tier >= 0)
                    {
                        // Children are destroyed immediately and from the end, so the indexes stay
                        // valid during the loop and the rebuild starts empty.
                        for (int i = laserHolder.childCount - 1; i >= 0; i--)
                            DestroyImmediate(laserHolder.GetChild(i).gameObject);
                        laserItemID = itemID;
                        for (int i = 0; i < GameLib.I.l_weapons[itemID].tiersLaser.Count; i++)
                        {
                            GameObject go = Instantiate(GameLib.I.l_weapons[itemID].tiersLaser[i], Vector3.zero, Quaternion.identity);
                            go.transform.SetParent(laserHolder);
                            go.transform.localPosition = Vector3.zero;
                            go.transform.localScale = Vector3.one;
                        }
                    }

                    laserHolder.gameObject.SetActive(true);
                    for (int i = 0; i < laserHolder.childCount; i++)
                    {
                        // Only the child at the tier index stays visible: tier 1 shows the second
                        // prefab. A tier outside the child range hides them all.
                        laserHolder.GetChild(i).gameObject.SetActive(i == tier);
                    }
                    clh.Reset();

                    // Destroying the static icon's particle effect makes a later static preview of
                    // this card rebuild its icon, through the particule_FX check above.
                    if (weaponStaticIcon.particule_FX)
                        Destroy(weaponStaticIcon.particule_FX.gameObject);
                    cardPrevisuContent.SetActive(false);
                    cardStaticPrevisuContent.SetActive(false);
                }

                // Both ship branches end with the ship sprite shown and the active/passive artwork
                // hidden.
                ship.sprite = Data.I.Lib.GetShip(itemID);
                ship.transform.parent.gameObject.SetActive(true);
                cardContent.gameObject.SetActive(false);
            }
            else if (weaponType == Data.WeaponType.Actif)
            {
                int tier = Data.GetItemTiers(Data.WeaponType.Actif, itemID) + (showNextTransfo ? 1 : 0);
                // Only simple cards clamp the tier into 0..maxTransfoItem; other cards pass it to
                // GetActif as computed.
                if (isSimpleCard && tier < 0)
                    tier = 0;
                else if (isSimpleCard && tier > Data.maxTransfoItem)
                    tier = Data.maxTransfoItem;
                cardContent.sprite = Data.I.Lib.GetActif(itemID, tier);
                cardContent.gameObject.SetActive(true);

                cardPrevisuContent.SetActive(false);
                cardStaticPrevisuContent.SetActive(false);
                ship.transform.parent.gameObject.SetActive(false);
                if (laserHolder.gameObject.activeSelf)
                {
                    laserHolder.gameObject.SetActive(false);
                }
            }
            else if (weaponType == Data.WeaponType.Passif)
            {
                // Passive artwork depends on the item alone, not on its tier.
                cardContent.sprite = Data.I.Lib.GetPassif(itemID);
                cardContent.gameObject.SetActive(true);

                cardPrevisuContent.SetActive(false);
                cardStaticPrevisuContent.SetActive(false);
                ship.transform.parent.gameObject.SetActive(false);
                if (laserHolder.gameObject.activeSelf)
                {
                    laserHolder.gameObject.SetActive(false);
                }
            }
        }

        //Everything
        txt_level.gameObject.SetActive(!locked);
        txt_exp.gameObject.SetActive(!locked);
        starsHolder.gameObject.SetActive(!locked);
        // Ships keep the captured anchors of the stars holder, while other types use the fixed
        // 0.02..0.102 band. Zeroing anchoredPosition drops any leftover offset.
        starsHolder.anchorMin = new Vector2(starsHolder.anchorMin.x, weaponType == Data.WeaponType.Ship ? anchorMinStarsBaseY : anchorMinStarsActifY);
        starsHolder.anchorMax = new Vector2(starsHolder.anchorMax.x, weaponType == Data.WeaponType.Ship ? anchorMaxStarsBaseY : anchorMaxStarsActifY);
        starsHolder.anchoredPosition = Vector2.zero;
        pastilleLevel.gameObject.SetActive(!locked);
        icn_lock.SetActive(locked);
        // Preview cards disable the button component entirely. Locked cards keep it enabled but
        // make it non-interactable.
        advBtn.enabled = !isPrevisu;
        advBtn.interactable = !locked;
        weaponBord.gameObject.SetActive(!locked);

        // A locked card hides all content and returns early, so the rarity, stars, level and width
        // steps below never run for it.
        if (locked)
        {
            pastilleActive.enabled = pastilleMain.enabled = false;
            img_cardBG.sprite = Data.I.Lib.GetLock();
            img_cardBG.color = Color.white;
            gauge.SetActive(false);
            icn_used_ship.SetActive(false);
            icn_used_actifs.SetActive(false);

            cardContent.gameObject.SetActive(false);
            cardPrevisuContent.SetActive(false);
            cardStaticPrevisuContent.SetActive(false);
            ship.transform.parent.gameObject.SetActive(false);
            if (laserHolder.gameObject.activeSelf)
                laserHolder.gameObject.SetActive(false);
            return;
        }
        else
        {
            if (isPrevisu)
            {
                pastilleActive.enabled = pastilleMain.enabled = false;
            }
            else if (isStaticPrevisu)
            {
                if (isSimpleCard)
                {
                    pastilleActive.enabled = pastilleMain.enabled = false;
                }
                else
                {
                    // The main marker is for ships and the active marker for actives. Each shows
                    // when the owned count reaches the required count and the tier is below
                    // maxTransfoItem; for example, 12 owned, 10 required and tier 1 shows it.
                    pastilleMain.enabled = weaponType == Data.WeaponType.Ship && (Data.I.pref_nb(weaponType)[itemID] >= Data.NbCardsRequired(weaponType, itemID) && Data.GetItemTiers(weaponType, itemID) < Data.maxTransfoItem);
                    pastilleActive.enabled = weaponType == Data.WeaponType.Actif && (Data.I.pref_nb(weaponType)[itemID] >= Data.NbCardsRequired(weaponType, itemID) && Data.GetItemTiers(weaponType, itemID) < Data.maxTransfoItem);
                }
            }
            else
            {
                pastilleActive.enabled = pastilleMain.enabled = false;
            }

            // Background and border sprites are indexed by the weapon type's enum value plus one.
            img_cardBG.sprite = Data.I.Lib.GetCardBG((int)weaponType + 1);

            //BG
            int rarity = weaponType == Data.WeaponType.Ship ? Data.GetShipRarity(itemID) : weaponType == Data.WeaponType.Actif ? Data.GetActifRarity(itemID) : Data.GetPassifRarity(itemID);

            // A negative rarity disables the whole card GameObject and stops here.
            if (rarity < 0)
            {
                gameObject.SetActive(false);
                return;
            }

            img_cardBG.color = Data.I.Lib.GetRarityColor(rarity, SpritesLib.ColorFor.BG);
            weaponBord.sprite = Data.I.Lib.GetCardBord((int)weaponType + 1);
            weaponBord.color = Data.I.Lib.GetRarityColor(rarity, SpritesLib.ColorFor.Card);

            // elemsColor is indexed by rarity, so it needs an entry for every rarity value.
            txt_level.color = txt_exp.color = elemsColor[rarity];
            foreach (Image star in stars)
                star.color = elemsColor[rarity];
            foreach (Image elem in gaugeElems)
                elem.color = elemsColor[rarity];

            //Stars
            for (int i = 0; i < stars.Length; i++)
            {
                // Star i is lit while i is at most the tier, plus one when showNextTransfo is set.
                // Tier 1 lights stars 0 and 1, or stars 0 to 2 for the next transformation.
                if (i <= Data.GetItemTiers(weaponType, itemID) + (showNextTransfo ? 1 : 0))
                {
                    stars[i].gameObject.SetActive(true);
                }
                else
                {
                    stars[i].gameObject.SetActive(false);
                }
            }

            //Level
            int level = Data.GetItemLevel(weaponType, itemID);
            // Simple cards hide the level badge when showing the next transformation and never
            // show the in-use icons.
            if (isSimpleCard)
            {
                pastilleLevel.gameObject.SetActive(!showNextTransfo);
                icn_used_ship.SetActive(false);
                icn_used_actifs.SetActive(false);
            }
            // The badge is sized after its active state is settled, because UpdatePastilleSize
            // does nothing while the badge is inactive.
            UpdatePastilleSize();
            txt_level.text = level.ToString();

            //Gauge
            gauge.SetActive(isPrevisu);
            advBtn.enabled = !isPrevisu;
            if (isPrevisu)
            {
                int nbCards = weaponType == Data.WeaponType.Ship ? Data.I.pref_nbShip[itemID] : weaponType == Data.WeaponType.Actif ? Data.I.pref_nbActif[itemID] : Data.I.pref_nbPassif[itemID];
                int amountNeeded = Data.NbCardsRequired(weaponType, itemID);
                // Maxed items show MAX and a full gauge. Otherwise the gauge shows owned over
                // required, so 7/10 fills it to 0.7.
                if (Data.GetItemTiers(weaponType, itemID) >= Data.maxTransfoItem)
                {
                    txt_exp.text = "MAX";
                    gaugeSlider.value = 1f;
                }
                else
                {
                    txt_exp.text = nbCards.ToString() + "/" + amountNeeded.ToString();
                    gaugeSlider.value = (float)nbCards / (float)amountNeeded;
                }
                icn_used_ship.SetActive(false);
                icn_used_actifs.SetActive(false);
            }
        }
        // This is reached only for unlocked cards with a non-negative rarity.
        if (forceMyWidth)
            forceWidth(GetComponent<RectTransform>().rect.width);
    }

    public void OnClick_UpgradeCard()
    {
        MainMenu.I.UpgradeCard();
    }

    public void WeaponLocked()
    {
        MainMenu.I.helpButton.ClickHelp(TextManager.translate["res_locked"].Replace("%1s", TextManager.translate["res_weapon"]));
    }

    public void forceWidth()
    {
        forceWidth(GetComponent<RectTransform>().rect.width);
    }

    public void forceWidth(float baseSize)
    {
        // A width of -1 is ignored.
        if (baseSize == -1)
            return;
        // The same width is passed to the static icon and to the laser holder.
        weaponStaticIcon.forceWidth(baseSize);
        clh.forceWidth(baseSize);
    }

    public void OnClick_ShipSelector()
    {
        // showLink stays true unless this item already sits in one of the current loadout's slots
        // for its type: three main slots, one active and one passive.
        bool showLink = true;
        switch (weaponType)
        {
            case Data.WeaponType.Ship:
                if (itemID == Data.I.pref_configMain1[Data.I.pref_currentConfig.val])
                    showLink = false;
                if (itemID == Data.I.pref_configMain2[Data.I.pref_currentConfig.val])
                    showLink = false;
                if (itemID == Data.I.pref_configMain3[Data.I.pref_currentConfig.val])
                    showLink = false;
                break;
            case Data.WeaponType.Actif:
                if (itemID == Data.I.pref_configActif[Data.I.pref_currentConfig.val])
                    showLink = false;
                break;
            case Data.WeaponType.Passif:
                if (itemID == Data.I.pref_configPassif[Data.I.pref_currentConfig.val])
                    showLink = false;
                break;
        }

        if (!showLink)
        {
            // Finds the MainMenu weaponsConfig entry holding this item and activates that slot's
            // anim_ object. Indexes 0-2 are the main slots, 3 is active and 4 is passive.
            for (int i = 0; i < MainMenu.I.weaponsConfig.Length; i++)
            {
                if (MainMenu.I.weaponsConfig[i].weaponType == weaponType && MainMenu.I.weaponsConfig[i].itemID == itemID)
                {
                    if (i == 0)
                        MainMenu.I.anim_main1.SetActive(true);
                    else if (i == 1)
                        MainMenu.I.anim_main2.SetActive(true);
                    else if (i == 2)
                        MainMenu.I.anim_main3.SetActive(true);
                    else if (i == 3)
                        MainMenu.I.anim_active.SetActive(true);
                    else if (i == 4)
                        MainMenu.I.anim_passive.SetActive(true);
                    break;
                }
            }
        }
        else
        {
            // Otherwise the item is copied into the currently selected card, the grid is refreshed
            // and Select is called. showLink is always true here, so the select button is made
            // interactable.
            MainMenu.I.currentCardSelected.GetComponentInChildren<SelectCard>().UpdateState(weaponType, itemID);
            MainMenu.I.Update_GridSelectorGrid(false);
            MainMenu.I.StartCrossAnim(transform);
            MainMenu.I.btn_select.interactable = showLink;
            MainMenu.I.Select();
        }
    }

    void OnEnable()
    {
        // Sizing is deferred from OnEnable to the next LateUpdate, which runs it once and clears
        // the flag.
        onEnable = true;
    }

    void LateUpdate()
    {
        if (onEnable)
        {
            UpdatePastilleSize();
            if (forceMyWidth)
                forceWidth();
            onEnable = false;
        }
    }

    public void UpdatePastilleSize()
    {
        if (pastilleLevel.gameObject.activeSelf)
        {
            // Ships pin the badge at anchor (0.9, 1); other types pin it at (0.85, 0.95).
            if (weaponType == Data.WeaponType.Ship)
                pastilleLevel.anchorMin = pastilleLevel.anchorMax = new Vector2(0.9f, 1f);
            else
                pastilleLevel.anchorMin = pastilleLevel.anchorMax = new Vector2(0.85f, 0.95f);

            pastilleLevel.anchoredPosition = Vector2.zero;
            // The badge width is half the card background width, so a 200-wide card gives 100, and
            // its height is kept.
            pastilleLevel.sizeDelta = new Vector2(img_cardBG.rectTransform.rect.size.x / 2, pastilleLevel.sizeDelta.y);
        }
    }
}
