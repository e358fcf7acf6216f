/*
 * Drives the main menu's loadout screens. On the configuration screen the player picks one of
 * three saved configurations and sees five equipped slots: three main weapons, one active and one
 * passive. Tapping a slot calls Go_ShipSelector, which animates that card into a detail view and
 * fills a grid of cards from one shared pool. From there the player can equip an item, level it up
 * with coins, buy missing cards with crystals, or evolve it to the next tier. currentCardSelected
 * is the shared state that most handlers read, so it must be set before any of them run. The coin
 * and crystal change events are subscribed and unsubscribed in pairs as the panels open and close.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class MainMenu : MonoBehaviour
{
    /// <summary>
    /// Lazily finds the scene's MainMenu on first access and caches it. Unity's overloaded null
    /// check also makes it search again after the cached object has been destroyed.
    /// </summary>
    public static MainMenu I
    {
        get
        {
            if (_i == null)
            {
                _i = FindObjectOfType<MainMenu>();
            }
            return _i;
        }
    }
    /// <summary>
    /// Backing field for I. It is filled on first access, not in Awake.
    /// </summary>
    private static MainMenu _i = null;

    [Header("Screens")]
    public GameObject pan_backToHome;
    public GameObject pan_mainUI;
    public GameObject pan_dailyGift;
    public GameObject pan_configs;
    public GameObject pan_quests;
    public GameObject pan_shop;
    public GameObject pan_shipSelector;
    public GameObject pan_popupGift;
    public GameObject pan_quit;
    public PopupReward giftsParam;

    public GameObject pan_slideMenus;

    public GameObject pan_buyCards;

    public ScrollMenus scrollMenus;
    public SliderWithMask swm_botUI;
    public UI ui;

    public CheckAds checkAds;
    public PastilleQuests pastilleQuests;

    [Header("Configs")]
    public SelectCard[] weaponsConfig;
    public AdvancedButton btnCardActive, btnCardPassive;
    public SliderWithMask config_slider;
    public GameObject[] cadenasConfig;
    public Text[] txt_config1, txt_config2, txt_config3;

    [Header("Ship Selector")]
    public Text txt_weaponName;
    public Text txt_weaponDPS, txt_lvUpPrice;
    public bool instantCrossPos;
    /// <summary>
    /// Grid card the cross should travel to. StartCrossAnim sets it and CrossAnim reads it.
    /// </summary>
    private Transform shipSelected;
    public Transform cross;
    public GameObject cross_haloShip, cross_haloActif;
    /// <summary>
    /// Running cross coroutine, kept so StopCrossAnim can cancel it before a new move starts.
    /// </summary>
    private IEnumerator crossAnim;
    public float crossSpeed;
    public AnimationCurve crossCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
    /// <summary>
    /// One pool of grid cards shared by ships, actives and passives. Its order is re-sorted per
    /// type, so an index is not an item id; match cards by itemID.
    /// </summary>
    private List<SelectCard> cards = new List<SelectCard>();
    public GameObject prefab_card;
    public RectTransform shipSelectorRefSize, shipSelector_rect, popupEvolved_rect, cardsGrid_rect;
    public GridLayoutGroup cardsGrid;
    public SliderWithMask weapons_slider;
    public AdvancedButton btn_levelUp, btn_select;
    public RectTransform linkLevel;
    public Transform cardLevel;
    public RectTransform linkUpgrade;
    public Transform cardUpgrade;
    public Text[] txt_main1, txt_main2, txt_main3, txt_active, txt_passive;
    public GameObject lockActifs, lockPassifs, anim_main1, anim_main2, anim_main3, anim_active, anim_passive;

    [Header("Evolve Card")]
    public SelectCard buyCards_cardPreview;
    public Text txt_evolve;
    public Slider buyCard_lvGauge;
    public Text buyCard_txt_progress;
    /// <summary>
    /// Quantities offered by the three buy buttons. Update_BuyCardPopup rebuilds it, and
    /// GetCardPrice, BuyCard, BuyCardLocked and Update_BuyCardsPrices all index it with the button
    /// id 0 to 2.
    /// </summary>
    private int[] nbCardsToBuy;
    /// <summary>
    /// The price per card is base + step × rarity, so rarity 0 costs 40 crystals per card and
    /// rarity 2 costs 80. The current and target card counts are cached here and refreshed whenever
    /// the selected card changes.
    /// </summary>
    private int buyCard_baseCrystalRequired = 40, buyCard_rarityStep = 20, buyCard_cardRarity, buyCard_currentNbCard, buyCard_targetNbCard;
    public Text[] buyCard_txt_crystalRequired;
    public Text[] buyCard_txt_nbCardsToBuy;
    public AdvancedButton btn_Upgrade;
    public Sprite[] icn_UpgradeCardState;
    public AdvancedButton[] btn_buyCard;

    [Header("Card Transition")]
    public Transform targetCardPos;
    public Transform currentCardSelected;
    public Transform originCardPos;
    /// <summary>
    /// Local positions of the config cards, recorded on the first entry to the ship selector.
    /// StartCardTransition uses them to send a card back to its slot. The index matches the weapons
    /// list.
    /// </summary>
    public List<Vector3> originCardLocalPos = new List<Vector3>();
    public List<Transform> weapons = new List<Transform>();
    public Transform[] weaponsOrigins;
    public AnimationCurve curve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
    public float transitionSpeed;
    /// <summary>
    /// Handle of the running card transition coroutine, so StopAnim can cancel it before another
    /// one starts.
    /// </summary>
    private IEnumerator anim;

    [Header("Drag Card Configs")]
    public Canvas canvas;
    public Transform dragParent;
    public SelectCard currentCardDrag;

    [Header("Help Popup")]
    public HelpButton helpButton;
    public Tuto tuto;
    /// <summary>
    /// configAlreadyInit makes InitConfig run only once. alreadyCheckTutoShop is reset in
    /// BotSlider_CallBack whenever the bottom slider leaves the shop position.
    /// </summary>
    private bool configAlreadyInit, alreadyCheckTutoShop;
    /// <summary>
    /// Player levels that unlock configurations 2 and 3, in that order. Check_ConfigLocked and
    /// Click_LockConfig index into this array.
    /// </summary>
    private int[] playerLevelsLocked = new int[] { 5, 10 };

    void Start()
    {
        // The card pool is built at startup, so the grid already exists when Go_ShipSelector first
        // opens it.
        Init_ShipSelectorGrid();

        // Each label exists twice, at index 0 and 1, and both copies get the same translated text.
        // The "%1s" placeholder is replaced by the configuration or main-slot number.
        for (int i = 0; i < 2; ++i)
        {
            txt_config1[i].text = TextManager.translate["res_config"].Replace("%1s", "1");
            txt_config2[i].text = TextManager.translate["res_config"].Replace("%1s", "2");
            txt_config3[i].text = TextManager.translate["res_config"].Replace("%1s", "3");
            txt_main1[i].text = TextManager.translate["res_main"].Replace("%1s", "1");
            txt_main2[i].text = TextManager.translate["res_main"].Replace("%1s", "2");
            txt_main3[i].text = TextManager.translate["res_main"].Replace("%1s", "3");
            txt_active[i].text = TextManager.translate["res_active"];
            txt_passive[i].text = TextManager.translate["res_passive"];
        }
    }

    public void Go_DailyGift()
    {
        pan_dailyGift.SetActive(true);
    }
    public void DisablePanAnim(GameObject pan_anim)
    {
        pan_anim.SetActive(false);
    }

    /// <summary>
    /// Does nothing while the gift popup is open or while the roulette shop is still animating, so
    /// neither can be cut off halfway.
    /// </summary>
    public void MainMenu_BackToConfig()
    {
        if (pan_popupGift.activeSelf)
        {
            return;
        }
        if (pan_shop.activeSelf)
        {
            RouletteShop rs = FindObjectOfType<RouletteShop>();
            if (rs.ShopInAnim())
            {
                return;
            }
        }
        Go_Config();
        swm_botUI.SetPositionID(2); // Go to main menu
    }

    // CONFIGS SCREEN
    public void Go_Config()
    {
        // Shows the configuration screen. If the ship selector is open, it first sends the
        // selected card back to its slot; that call clears currentCardSelected when it finishes.
        // The main UI panel is shown only once mission [0,0,0] has been completed.
        scrollMenus.SwitchSlideAnimTransition(1);
        pan_slideMenus.SetActive(true);
        pan_configs.SetActive(true);
        if (pan_shipSelector.activeSelf)
        {
            StartCardTransition(true);
        }
        pan_shipSelector.SetActive(false);
        if (Data.I.pref_missionsDone[0, 0, 0])
        {
            pan_mainUI.SetActive(true);
        }

        InitConfig();

        Update_Configs();
        Check_ConfigLocked();

        // Pairs with the subscription in Go_ShipSelector. Coin changes stop refreshing the
        // level-up button once the selector is closed.
        Data.I.pref_coins.onchange -= OnBuyCoins;

        // The active and passive slot buttons are enabled only if at least one item of that kind
        // is owned, meaning its tier is 0 or higher. A tier of -1 marks an item that is not yet
        // owned.
        bool canActif = false;
        for (int i = 0; i < Data.nbActifs; ++i)
        {
            if (Data.I.pref_tiersActif[i] >= 0)
            {
                canActif = true;
            }
        }
        btnCardActive.interactable = canActif;

        bool canPassif = false;
        for (int i = 0; i < Data.nbPassifs; ++i)
        {
            if (Data.I.pref_tiersPassif[i] >= 0)
            {
                canPassif = true;
            }
        }
        btnCardPassive.interactable = canPassif;
    }
    /// <summary>
    /// Sets the config slider's locked ranges and padlocks from the player level. For example,
    /// level 3 locks the range 0 to 1.1 and shows both padlocks. Level 7 locks 0.5 to 1.1 and shows
    /// only the second padlock. Level 10 or higher clears every lock.
    /// </summary>
    public void Check_ConfigLocked()
    {
        if (Data.I.playerLevel.Get() < playerLevelsLocked[0])
        {
            config_slider.lockValues.Clear();
            config_slider.lockValues.Add(new Vector2(0f, 1.1f));
            cadenasConfig[0].SetActive(true);
            cadenasConfig[1].SetActive(true);
        }
        else if (Data.I.playerLevel.Get() < playerLevelsLocked[1])
        {
            config_slider.lockValues.Clear();
            config_slider.lockValues.Add(new Vector2(0.5f, 1.1f));
            cadenasConfig[0].SetActive(false);
            cadenasConfig[1].SetActive(true);
        }
        else
        {
            config_slider.lockValues.Clear();
            cadenasConfig[0].SetActive(false);
            cadenasConfig[1].SetActive(false);
        }

    }
    public void Click_LockConfig(int id)
    {
        // id is the configuration number, 2 or 3, so id - 2 picks its unlock level. For example,
        // id 3 reads playerLevelsLocked[1] = 10, and the message names configuration 3 and player
        // level 10.
        helpButton.ClickHelp(TextManager.translate["res_unlockAt"].Replace("%1s", TextManager.translate["res_configuration"] + " " + id).Replace("%2s", TextManager.translate["res_playerLevel"].ToLower().Replace("%1s", playerLevelsLocked[id - 2].ToString())));
    }
    public void Click_LockDifficulty(int diffID)
    {
        helpButton.ClickHelp(TextManager.translate["res_finishDifficulty"]);
    }
    public void Click_LockSonde()
    {
        helpButton.ClickHelp(TextManager.translate["res_available_later"].Replace("%1s", TextManager.translate["res_probe"]));
    }
    public void Click_LockWeapon(int id)
    {
        // Active weapon n'est pas encore dispo
        if (id == 1)
        {
            helpButton.ClickHelp(TextManager.translate["res_available_later"].Replace("%1s", TextManager.translate["res_passive_weapon"]));
        }
        else
        {
            helpButton.ClickHelp(TextManager.translate["res_not_yet_available"].Replace("%1s", TextManager.translate["res_active_weapon"]));
        }
    }

    // QUETES/ACTIVITES
    public void Go_Quests()
    {
        pan_quests.SetActive(true);
    }

    // BOUTIQUE
    public void Go_Shop()
    {
        pan_shop.SetActive(true);
    }

    // COINS EVENT
    private void OnBuyCoins(int val)
    {
        // Handler for changes to the coin count, subscribed while the ship selector is open. It
        // compares the passed value with the level-up price of the card being edited and also
        // requires that the card is below max level.
        SelectCard sc = currentCardSelected.GetComponentInChildren<SelectCard>();
        btn_levelUp.interactable = val >= Data.NbCoinsRequired(sc.weaponType, sc.itemID) && Data.GetItemLevel(sc.weaponType, sc.itemID) < Data.maxLevelItem;
    }

    // ---- SHIP SELECTOR ----   

    public void Go_ShipSelector(Transform cardSelected)
    {
        // Clic sur le bouton d'amelioration, on anime la position de la carte, et on affiche les cards de selection
        SelectCard cardScript = cardSelected.GetComponentInChildren<SelectCard>();
        // The card counts are read before the lock check. As a result, Update_BtnUpgrade runs even
        // when the method returns early below.
        buyCard_currentNbCard = cardScript.weaponType == Data.WeaponType.Ship ? Data.I.pref_nbShip[cardScript.itemID] : (cardScript.weaponType == Data.WeaponType.Actif ? Data.I.pref_nbActif[cardScript.itemID] : Data.I.pref_nbPassif[cardScript.itemID]);
        buyCard_targetNbCard = Data.NbCardsRequired(cardScript.weaponType, cardScript.itemID);
        Update_BtnUpgrade(cardScript);

        // Ships can always be opened. Actives and passives open only if at least one item of that
        // kind is owned. Otherwise a lock message is shown and nothing else changes.
        bool canSwitch = false;
        switch (cardScript.weaponType)
        {
            case Data.WeaponType.Ship:
                canSwitch = true;
                break;
            case Data.WeaponType.Actif:
                for (int i = 0; i < Data.nbActifs; ++i)
                {
                    if (Data.I.pref_tiersActif[i] >= 0)
                    {
                        canSwitch = true;
                    }
                }
                break;
            case Data.WeaponType.Passif:
                for (int i = 0; i < Data.nbPassifs; ++i)
                {
                    if (Data.I.pref_tiersPassif[i] >= 0)
                    {
                        canSwitch = true;
                    }
                }
                break;
        }
        if (!canSwitch)
        {
            Click_LockWeapon(cardScript.weaponType == Data.WeaponType.Actif ? 0 : 1);
            return;
        }
        currentCardSelected = cardSelected;
        // Recorded only once and before any card is reparented, so the stored positions are the
        // cards' resting positions in their slots.
        if (originCardLocalPos.Count == 0)
        {
            for (int i = 0; i < weapons.Count; ++i)
            {
                originCardLocalPos.Add(weapons[i].transform.localPosition);
            }
        }
        // Unsubscribed again in Go_Config, so the level-up button stays in step with the coin
        // count while the selector is open.
        Data.I.pref_coins.onchange += OnBuyCoins;

        // On recalcule l'endroit d'où viens la carte selectionnée
        originCardPos = currentCardSelected.parent;
        // The origin parent must be stored before StartCardTransition, because that call moves the
        // card under targetCardPos.
        pan_shipSelector.SetActive(true);
        StartCardTransition(false);

        // Init GRID
        Update_GridSelectorGrid(true);

        scrollMenus.SwitchSlideAnimTransition(1);
        pan_slideMenus.SetActive(false);
        pan_configs.SetActive(false);
        pan_mainUI.SetActive(false);
        btn_select.interactable = false;
    }

    
    /// <summary>
    /// Shows or hides the slide menus, the configuration panel and the main UI together. The main
    /// UI is shown only after mission [0,0,0] is done.
    /// </summary>
    public void MainMenu_UI(bool show)
    {
        scrollMenus.SwitchSlideAnimTransition(0);
        pan_slideMenus.SetActive(show);
        if (Data.I.pref_missionsDone[0, 0, 0])
        {
            pan_mainUI.SetActive(show);
        }
        pan_configs.SetActive(show);
    }

    /// <summary>
    /// The saved configuration index is applied to the slider only the first time. Later visits
    /// keep the slider wherever the player left it.
    /// </summary>
    public void InitConfig()
    {
        if (configAlreadyInit)
        {
            return;
        }
        config_slider.SetPositionID(Data.I.pref_currentConfig.val);
        Update_Configs();
        configAlreadyInit = true;
    }
    /// <summary>
    /// Toggles the selected card between its config slot and targetCardPos. On the way back it is
    /// reparented to originCardPos and slides to its recorded local position, so the card must be
    /// one of the weapons entries. On the way in it slides to local (0,0) in the target. The scale
    /// is reset because reparenting with SetParent's default keeps the world scale.
    /// </summary>
    public void StartCardTransition(bool fromShipSelector)
    {
        if (currentCardSelected == null)
        {
            return;
        }
        StopAnim();
        Vector2 to = Vector2.zero;
        if (currentCardSelected.parent == targetCardPos)
        {
            currentCardSelected.SetParent(originCardPos);
            for (int i = 0; i < weapons.Count; ++i)
            {
                weapons[i].SetSiblingIndex(0);
            }
            to = originCardLocalPos[weapons.IndexOf(currentCardSelected)];
        }
        else
        {
            currentCardSelected.SetParent(targetCardPos);
        }
        currentCardSelected.localScale = Vector3.one;
        StartCoroutine(anim = CardTransition_Anim(to, fromShipSelector));
    }

    void StopAnim()
    {
        if (anim != null)
        {
            StopCoroutine(anim);
            anim = null;
        }
    }

    /// <summary>
    /// lerp grows by deltaTime / transitionSpeed, so transitionSpeed is the duration in seconds; at
    /// 0.5 the move takes about half a second. Each frame also tweens the bottom and top offsets
    /// from the starting bottom offset toward 0. After a return trip it clears currentCardSelected,
    /// which the null guards in StartCardTransition, LevelUpCard and UpgradeCard check.
    /// </summary>
    IEnumerator CardTransition_Anim(Vector2 to, bool fromShipSelector)
    {
        Vector2 from = currentCardSelected.localPosition;
        RectTransform cardRect = currentCardSelected.GetComponent<RectTransform>();
        float fromS = cardRect.offsetMin.y;
        float toS = 0;
        float lerp = 0;
        while (lerp < 1f)
        {
            lerp += (1f / transitionSpeed) * Time.deltaTime;
            currentCardSelected.localPosition = from + (to - from) * curve.Evaluate(lerp);

            cardRect.offsetMin = new Vector2(cardRect.offsetMin.x, fromS + (toS - fromS) * curve.Evaluate(lerp));
            cardRect.offsetMax = new Vector2(cardRect.offsetMax.x, fromS + (toS - fromS) * curve.Evaluate(lerp));
            yield return 0;
        }
        if (fromShipSelector)
        {
            currentCardSelected = null;
        }
        anim = null;
    }

    public void Update_Configs()
    {
        // The slider position is written to the saved current configuration first, and every slot
        // below is read from that index. The result is three ship slots, then the active slot,
        // then the passive slot.
        Data.I.pref_currentConfig.val = config_slider.positionID;
        weaponsConfig[0].UpdateState(Data.WeaponType.Ship, Data.I.pref_configMain1[Data.I.pref_currentConfig.val]);
        weaponsConfig[1].UpdateState(Data.WeaponType.Ship, Data.I.pref_configMain2[Data.I.pref_currentConfig.val]);
        weaponsConfig[2].UpdateState(Data.WeaponType.Ship, Data.I.pref_configMain3[Data.I.pref_currentConfig.val]);
        weaponsConfig[3].UpdateState(Data.WeaponType.Actif, Data.I.pref_configActif[Data.I.pref_currentConfig.val]);
        weaponsConfig[4].UpdateState(Data.WeaponType.Passif, Data.I.pref_configPassif[Data.I.pref_currentConfig.val]);
    }

    // SHIP SELECTOR SCREEN
    void Init_ShipSelectorGrid()
    {
        // The pool is sized to the largest of the three item counts so it can serve any type. For
        // example, 12 ships, 6 actives and 4 passives give 12 cards, and the active view hides
        // slots 6 to 11. The upgrade badge flags are computed in the same pass, using the loop
        // index as an item id.
        int max = Mathf.Max(new int[] { Data.nbShips, Data.nbActifs, Data.nbPassifs });
        bool canWUpgrade = false;
        bool canAUpgrade = false;
        for (int i = 0; i < max; ++i)
        {
            if (HaveUpgradableMain(i))
            {
                canWUpgrade = true;
            }
            if (HaveUpgradableActive(i))
            {
                canAUpgrade = true;
            }

            GameObject card = Instantiate(prefab_card, Vector3.zero, Quaternion.identity);
            SelectCard s = card.GetComponent<SelectCard>();
            s.isPrevisu = false;
            s.isStaticPrevisu = true;
            s.transform.SetParent(cardsGrid_rect);
            s.transform.localScale = Vector3.one;

            s.advBtn.ui = ui;

            cards.Add(s);
            // Only ships that have bullet tiers and are owned get their static icon set to the
            // current tier. Other cards keep the prefab's default icon.
            if (GameLib.I.l_weapons[i].tiers.Count > 0 && Data.GetItemTiers(Data.WeaponType.Ship, i) >= 0)
            {
                s.weaponStaticIcon.weaponIndex = i;
                s.weaponStaticIcon.tierIndex = Data.GetItemTiers(Data.WeaponType.Ship, i);
                s.weaponStaticIcon.Reset();
            }
            s.UpdateState(Data.WeaponType.Ship, i);
        }

        pastilleQuests.haveUpgradableMain = canWUpgrade;
        pastilleQuests.haveUpgradableActive = canAUpgrade;

    }

    /// <summary>
    /// Sizes the grid for three columns. Cell size = (selector width - left offset + right offset -
    /// 2 × spacing - left padding - right padding) / 3. For example, width 900, zero offsets,
    /// spacing 30 and padding 15 on each side give (900 - 60 - 30) / 3 = 270. The cross and its two
    /// child bars take the same cell height.
    /// </summary>
    void Init_GridSize()
    {
        RectTransform content_rect = cardsGrid_rect.parent.GetComponent<RectTransform>();
        RectTransform popup_rect = shipSelector_rect;

        popup_rect.sizeDelta = popupEvolved_rect.sizeDelta = new Vector2(shipSelectorRefSize.sizeDelta.x, shipSelector_rect.sizeDelta.y);

        // Calcul pour 3 cartes
        int colCount = 3;
        float size = (shipSelector_rect.sizeDelta.x - (content_rect.offsetMin.x) + (content_rect.offsetMax.x) - cardsGrid.spacing.x * (colCount - 1)
            - cardsGrid.padding.left - cardsGrid.padding.right) / colCount;

        cardsGrid.cellSize = Vector2.one * size;

        // Calcul cross
        RectTransform cross_rect = cross.GetComponent<RectTransform>();
        cross_rect.sizeDelta = Vector2.one * size;
        cross_rect.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(400, size);
        cross_rect.GetChild(1).GetComponent<RectTransform>().sizeDelta = new Vector2(400, size);

        // Calcul StarBackgual
        float dist = (Vector2.Distance(new Vector2(linkLevel.position.x, 0f), new Vector2(cardLevel.position.x, 0f)) / canvas.transform.localScale.x);
        linkLevel.sizeDelta = new Vector2(dist - 2, linkLevel.sizeDelta.y);
        dist = (Vector2.Distance(new Vector2(linkUpgrade.position.x, 0f), new Vector2(cardUpgrade.position.x, 0f)) / canvas.transform.localScale.x);
        linkUpgrade.sizeDelta = new Vector2(dist - 2, linkUpgrade.sizeDelta.y);

        foreach (SelectCard sc in cards)
        {
            sc.forceWidth(size);
        }
    }
    /// <summary>
    /// Refreshes the grid for the type of the card in currentCardSelected, which must be set. With
    /// updateList true, the pool is re-sorted and every visible card's state is refreshed. Select
    /// passes false, so only the equipped markers and the top labels change. The pool is built and
    /// sized lazily if that has not happened yet.
    /// </summary>
    public void Update_GridSelectorGrid(bool updateList)
    {
        if (cards.Count == 0)
        {
            Init_ShipSelectorGrid();
        }
        // The layout runs only while the cell width is exactly 10. Once Init_GridSize has stored a
        // computed width, later calls skip it.
        if (cardsGrid.cellSize.x == 10)
        {
            Init_GridSize();
        }
        CheckPastilleShipSelector();


        // Compter le nb de Actifs et Passifs de type >= Tier0 pour afficher l'onglet cadenas
        bool canActif = false;
        for (int i = 0; i < Data.nbActifs; ++i)
        {
            if (Data.I.pref_tiersActif[i] >= 0)
            {
                canActif = true;
            }
        }
        bool canPassif = false;
        for (int i = 0; i < Data.nbPassifs; ++i)
        {
            if (Data.I.pref_tiersPassif[i] >= 0)
            {
                canPassif = true;
            }
        }
        lockActifs.SetActive(!canActif);
        lockPassifs.SetActive(!canPassif);
        // Locked ranges are rebuilt from scratch. With neither kind owned, 0.5 to 1.1 is locked.
        // With only actives missing, 0.5 to 0.9999 is locked. With only passives missing, 0.75 to
        // 1.1 is locked.
        weapons_slider.lockValues.Clear();
        if (!canActif && !canPassif)
        {
            weapons_slider.lockValues.Add(new Vector2(0.5f, 1.1f));
        }
        else
        {
            if (!canActif)
            {
                weapons_slider.lockValues.Add(new Vector2(0.5f, 0.9999f));
            }
            if (!canPassif)
            {
                weapons_slider.lockValues.Add(new Vector2(0.75f, 1.1f));
            }
        }
        SelectCard sc = currentCardSelected.GetComponentInChildren<SelectCard>();
        // High lvl
        int nbTilePerColumn = 3;
        if (sc.weaponType == Data.WeaponType.Ship)
        {
            if (updateList)
            {
                SortCardsList(sc.weaponType);
            }
            // Sibling index i + 1 keeps index 0 under the grid parent ahead of every card. The
            // first nbShips slots are shown and the rest are hidden. A card is marked as equipped
            // if its item id is in any of the three main slots of the current configuration.
            for (int i = cards.Count - 1; i >= 0; --i)
            {

                cards[i].transform.SetSiblingIndex(i + 1); // getinfos

                if (i < Data.nbShips)
                {
                    if (cards[i].itemID == Data.I.pref_configMain1[Data.I.pref_currentConfig.val] || cards[i].itemID == Data.I.pref_configMain2[Data.I.pref_currentConfig.val] || cards[i].itemID == Data.I.pref_configMain3[Data.I.pref_currentConfig.val])
                    {
                        cards[i].icn_used_ship.SetActive(true);
                    }
                    else
                    {
                        cards[i].icn_used_ship.SetActive(false);
                    }
                    cards[i].UpdatePastilleSize();

                    if (updateList)
                    {
                        cards[i].gameObject.SetActive(true);
                        cards[i].UpdateState(sc.weaponType, cards[i].itemID);
                    }

                }
                else
                {
                    cards[i].gameObject.SetActive(false);
                }
                cards[i].icn_used_actifs.SetActive(false);
            }
            // The grid height fits the rows. For example, 7 ships need ceil(7/3) = 3 rows, so the
            // height is 3 × cell height + 2 × spacing + top padding + bottom padding.
            int numberOfRows = Mathf.CeilToInt((float)Data.nbShips / nbTilePerColumn);
            float total_height = cardsGrid.cellSize.y * numberOfRows + cardsGrid.spacing.y * (numberOfRows - 1) + cardsGrid.padding.top + cardsGrid.padding.bottom;
            cardsGrid_rect.sizeDelta = new Vector2(cardsGrid_rect.sizeDelta.x, total_height);

            cross_haloShip.SetActive(true);
            cross_haloActif.SetActive(false);
        }
        // Actif seulement
        else if (sc.weaponType == Data.WeaponType.Actif)
        {
            if (updateList)
            {
                SortCardsList(sc.weaponType);
            }
            for (int i = cards.Count - 1; i >= 0; --i)
            {
                cards[i].transform.SetSiblingIndex(i + 1); // getinfos
                if (i < Data.nbActifs)
                {
                    if (cards[i].itemID == Data.I.pref_configActif[Data.I.pref_currentConfig.val])
                    {
                        cards[i].icn_used_actifs.SetActive(true);
                    }
                    else
                    {
                        cards[i].icn_used_actifs.SetActive(false);
                    }


                    if (updateList)
                    {
                        cards[i].gameObject.SetActive(true);
                        cards[i].UpdateState(sc.weaponType, cards[i].itemID);
                    }
                    cards[i].UpdatePastilleSize();
                }
                else
                {
                    cards[i].gameObject.SetActive(false);
                }
                cards[i].icn_used_ship.SetActive(false);
            }
            // Same height rule as the ship view, written as rows × (cell + spacing) minus one
            // spacing.
            cardsGrid_rect.sizeDelta = new Vector2(cardsGrid_rect.sizeDelta.x, (cardsGrid.cellSize.y + cardsGrid.spacing.y) * Mathf.CeilToInt((float)Data.nbActifs / nbTilePerColumn) - cardsGrid.spacing.y + cardsGrid.padding.top + cardsGrid.padding.bottom);

            cross_haloShip.SetActive(false);
            cross_haloActif.SetActive(true);
        }
        else if (sc.weaponType == Data.WeaponType.Passif)
        {
            // Passive cards are not sorted by ownership: the pool is put back in id order, so slot i
            // is passive id i and every card keeps its own id.
            cards = cards.OrderBy(p => p.itemID).ToList();
            for (int i = 0; i < cards.Count; ++i)
            {
                cards[i].transform.SetSiblingIndex(i + 1);
                if (i < Data.nbPassifs)
                {
                    if (i == Data.I.pref_configPassif[Data.I.pref_currentConfig.val])
                    {
                        cards[i].icn_used_ship.SetActive(true);
                    }
                    else
                    {
                        cards[i].icn_used_ship.SetActive(false);
                    }

                    if (updateList)
                    {
                        cards[i].gameObject.SetActive(true);
                        cards[i].UpdateState(sc.weaponType, cards[i].itemID);
                    }
                    cards[i].UpdatePastilleSize();
                }
                else
                {
                    cards[i].gameObject.SetActive(false);
                }
            }
            cardsGrid_rect.sizeDelta = new Vector2(cardsGrid_rect.sizeDelta.x, (cardsGrid.cellSize.y + cardsGrid.spacing.y) * Mathf.CeilToInt((float)Data.nbPassifs / nbTilePerColumn) - cardsGrid.spacing.y + cardsGrid.padding.top + cardsGrid.padding.bottom);

            cross_haloShip.SetActive(false);
            cross_haloActif.SetActive(true);
        }

        // The name, level-up price, DPS and card counts below always describe the card being
        // edited, not a grid card.
        txt_weaponName.text = Data.GetCardName(sc.weaponType, sc.itemID);

        int price = Data.NbCoinsRequired(sc.weaponType, sc.itemID);
        txt_lvUpPrice.text = price.ToString();
        btn_levelUp.interactable = Data.I.pref_coins.val >= price && Data.GetItemLevel(sc.weaponType, sc.itemID) < Data.maxLevelItem;

        sc.UpdatePastilleSize();

        txt_weaponDPS.text = GetCardDPS(sc).ToString();

        buyCard_currentNbCard = sc.weaponType == Data.WeaponType.Ship ? Data.I.pref_nbShip[sc.itemID] : (sc.weaponType == Data.WeaponType.Actif ? Data.I.pref_nbActif[sc.itemID] : Data.I.pref_nbPassif[sc.itemID]);
        buyCard_targetNbCard = Data.NbCardsRequired(sc.weaponType, sc.itemID);
        Update_BtnUpgrade(sc);
        if (pan_buyCards.activeSelf)
        {
            Update_BuyCardPopup();
        }

        // Opening a type's grid clears the "new" flag of every item of that type.
        for (int i = 0; i < Data.nbWeapons(sc.weaponType); ++i)
        {
            Data.I.pref_new(sc.weaponType)[i] = false;
        }
        ReplaceCross(false);
    }

    /// <summary>
    /// Owned items (tier 0 or higher) come first, then each group is ordered by id. For example,
    /// ids 0 to 3 where only 1 and 3 are owned sort as 1, 3, 0, 2.
    /// </summary>
    void SortCardsList(Data.WeaponType type)
    {
        cards = cards.OrderByDescending(p => Data.GetItemTiers(type, p.itemID) >= 0).ThenBy(p => p.itemID).ToList();
    }
    /// <summary>
    /// Writes the edited card's id into the current configuration. For ships the target slot is
    /// weapons_slider position 0, 1 or 2; any other position changes nothing. Actives and passives
    /// have a single slot each.
    /// </summary>
    public void Select()
    {
        SelectCard sc = currentCardSelected.GetComponentInChildren<SelectCard>();
        buyCard_currentNbCard = sc.weaponType == Data.WeaponType.Ship ? Data.I.pref_nbShip[sc.itemID] : (sc.weaponType == Data.WeaponType.Actif ? Data.I.pref_nbActif[sc.itemID] : Data.I.pref_nbPassif[sc.itemID]);
        buyCard_targetNbCard = Data.NbCardsRequired(sc.weaponType, sc.itemID);

        switch (sc.weaponType)
        {
            case Data.WeaponType.Ship:
                if (I.weapons_slider.positionID == 0)
                {
                    Data.I.pref_configMain1[Data.I.pref_currentConfig.val] = sc.itemID;
                }
                else if (I.weapons_slider.positionID == 1)
                {
                    Data.I.pref_configMain2[Data.I.pref_currentConfig.val] = sc.itemID;
                }
                else if (I.weapons_slider.positionID == 2)
                {
                    Data.I.pref_configMain3[Data.I.pref_currentConfig.val] = sc.itemID;
                }
                break;
            case Data.WeaponType.Actif:
                Data.I.pref_configActif[Data.I.pref_currentConfig.val] = sc.itemID;
                break;
            case Data.WeaponType.Passif:
                Data.I.pref_configPassif[Data.I.pref_currentConfig.val] = sc.itemID;
                break;
        }
        sc.UpdateState(sc.weaponType, sc.itemID);
        Update_GridSelectorGrid(false);
        btn_select.interactable = false;
    }

    /// <summary>
    /// Moves the cross to a grid card, either at once or by coroutine, depending on
    /// instantCrossPos. Any previous animated move is stopped first.
    /// </summary>
    public void StartCrossAnim(Transform ship)
    {
        StopCrossAnim();
        shipSelected = ship;
        if (instantCrossPos)
        {
            cross.position = shipSelected.position;
        }
        else
        {
            StartCoroutine(crossAnim = CrossAnim());
        }
    }
    /// <summary>
    /// With instantCrossPos on, no coroutine is ever started, so there is nothing to stop.
    /// </summary>
    void StopCrossAnim()
    {
        if (crossAnim != null && !instantCrossPos)
        {
            StopCoroutine(crossAnim);
            crossAnim = null;
        }
    }

    /// <summary>
    /// Finds the grid card whose itemID matches the edited card. With init false, it snaps the
    /// cross there once the frame ends. With init true, it only does the lookup.
    /// </summary>
    public void ReplaceCross(bool init = false)
    {
        SelectCard sc = currentCardSelected.GetComponentInChildren<SelectCard>(true);
        Transform weaponSelected = null;
        for (int i = 0; i < cards.Count; ++i)
        {
            if (sc.itemID == cards[i].itemID)
            {
                weaponSelected = cards[i].transform;
                break;
            }
        }
        if (!init)
        {
            StartCoroutine(CrossRepos(weaponSelected));
        }
    }

    /// <summary>
    /// Waiting for the end of the frame lets the grid layout place the cards first, so the cross
    /// reads the card's final position.
    /// </summary>
    IEnumerator CrossRepos(Transform weaponSelected)
    {
        yield return new WaitForEndOfFrame();
        cross.transform.position = weaponSelected.position;
    }
    IEnumerator CrossAnim()
    {

        ReplaceCross();

        // The move runs from the cross's current position to shipSelected over crossSpeed seconds,
        // shaped by crossCurve.
        Vector2 from = cross.transform.position;
        Vector2 to = shipSelected.position;
        float lerp = 0;
        while (lerp < 1)
        {
            lerp += (1f / crossSpeed) * Time.deltaTime;
            cross.position = from + (to - from) * crossCurve.Evaluate(lerp);
            yield return 0;
        }

        crossAnim = null;
    }

    /// <summary>
    /// Each guard returns silently. LevelUpLocked shows the matching message when the button is
    /// disabled. The level rises before the coins are taken, so the counters, level and balance
    /// change together in one call.
    /// </summary>
    public void LevelUpCard()
    {
        if (currentCardSelected == null)
        {
            return;
        }
        SelectCard sc = currentCardSelected.GetComponentInChildren<SelectCard>();
        if (Data.GetItemLevel(sc.weaponType, sc.itemID) >= Data.maxLevelItem)
        {
            return;
        }
        int price = Data.NbCoinsRequired(sc.weaponType, sc.itemID);
        if (Data.I.pref_coins.val < price)
        {
            return;
        }

        Data.I.pref_quests_CountLevelUpCard.val++;
        switch (sc.weaponType)
        {
            case Data.WeaponType.Ship:
                Data.I.pref_quests_CountMainWeaponLevelUp.val++;
                Data.I.pref_lvShip[sc.itemID]++;
                break;
            case Data.WeaponType.Actif:
                Data.I.pref_quests_CountActifLevelUp.val++;
                Data.I.pref_lvActif[sc.itemID]++;
                break;
            case Data.WeaponType.Passif:
                Data.I.pref_quests_CountPassifLevelUp.val++;
                Data.I.pref_lvPassif[sc.itemID]++;
                break;
        }
        // Taking the coins fires pref_coins.onchange, which lets OnBuyCoins recheck the level-up
        // button against the new balance.
        Data.I.pref_coins.val -= price;
        sc.UpdateState(sc.weaponType, sc.itemID);

        bool haveMainUpgradable = false;
        bool haveActiveUpgradable = false;
        // The badge loop uses i as an item id for the upgradable checks, no matter how the pool is
        // sorted. Matching grid cards are refreshed by type and id.
        for (int i = 0; i < cards.Count; ++i)
        {
            if (cards[i].weaponType == sc.weaponType && cards[i].itemID == sc.itemID)
            {
                cards[i].UpdateState(sc.weaponType, sc.itemID);
            }
            if (HaveUpgradableMain(i))
            {
                haveMainUpgradable = true;
            }
            if (HaveUpgradableActive(i))
            {
                haveActiveUpgradable = true;
            }
        }
        pastilleQuests.haveUpgradableMain = haveMainUpgradable;
        pastilleQuests.haveUpgradableActive = haveActiveUpgradable;


        // Example event: ship 7 at tier 0, now level 3, is sent as
        // "ShipSelector/LevelUp/Ship/007/Tier-1/Level-03". Tiers are shown one-based.
        PluginScript.Instance.track("ShipSelector/LevelUp/" + sc.weaponType.ToString() + "/" + sc.itemID.ToString("D3") + "/Tier-" + (Data.GetItemTiers(sc.weaponType, sc.itemID) + 1) + "/Level-" + Data.GetItemLevel(sc.weaponType, sc.itemID).ToString("D2"));

        txt_lvUpPrice.text = Data.NbCoinsRequired(sc.weaponType, sc.itemID).ToString();

        txt_weaponDPS.text = GetCardDPS(sc).ToString();

        Update_BtnUpgrade(sc);


    }

    /// <summary>
    /// The coin check comes first, so a max-level card the player also cannot afford shows the "not
    /// enough coins" message.
    /// </summary>
    public void LevelUpLocked()
    {
        if (currentCardSelected == null)
        {
            return;
        }
        SelectCard sc = currentCardSelected.GetComponentInChildren<SelectCard>();
        // Pas assez d'or
        if (Data.I.pref_coins.val < Data.NbCoinsRequired(sc.weaponType, sc.itemID))
        {
            helpButton.ClickHelp(TextManager.translate["res_not_enough"].Replace("%1s", TextManager.translate["res_coins"].ToLower()));
        }
        // Max level
        else if (Data.GetItemLevel(sc.weaponType, sc.itemID) >= Data.maxLevelItem)
        {
            helpButton.ClickHelp(TextManager.translate["res_weapon_maxLevel"]);
        }
    }

    public void Back_ShipSelector()
    {
        if (pan_buyCards.activeSelf)
        {
            Hide_BuyCardsPopup();
        }
        else
        {
            Go_Config();
        }
    }

    /// <summary>
    /// With enough cards and the tier below max, the upgrade happens at once. Otherwise the button
    /// toggles the buy popup. Opening it subscribes to crystal changes so the buy buttons follow
    /// the balance.
    /// </summary>
    public void Show_BuyCardsPopup()
    {
        SelectCard sc = currentCardSelected.GetComponentInChildren<SelectCard>();
        if (buyCard_currentNbCard >= buyCard_targetNbCard && Data.GetItemTiers(sc.weaponType, sc.itemID) < Data.maxTransfoItem)
        {
            UpgradeCard();
        }
        else if (pan_buyCards.activeSelf == false)
        {
            pan_buyCards.SetActive(true);

            Data.I.pref_crystals.onchange += Update_BuyCardsPrices;
            Update_BuyCardPopup();
        }
        else
        {
            Hide_BuyCardsPopup();
            Update_BtnUpgrade(sc);
        }
    }
    /// <summary>
    /// Unsubscribes only when the popup was actually open, matching the single subscription made
    /// when it opened.
    /// </summary>
    public void Hide_BuyCardsPopup()
    {
        if (pan_buyCards.activeSelf == true)
        {
            pan_buyCards.SetActive(false);
            Data.I.pref_crystals.onchange -= Update_BuyCardsPrices;
        }
    }

    /// <summary>
    /// While the popup is closed, the button is enabled only below the max tier. While it is open,
    /// the button is always enabled so it can close the popup again. Sprite 1 marks "ready to
    /// evolve" and sprite 0 marks everything else.
    /// </summary>
    void Update_BtnUpgrade(SelectCard card)
    {
        if (!pan_buyCards.activeSelf)
        {
            btn_Upgrade.interactable = Data.GetItemTiers(card.weaponType, card.itemID) < Data.maxTransfoItem;
        }
        else
        {
            btn_Upgrade.interactable = true;
        }

        btn_Upgrade.GetComponent<Image>().sprite = (buyCard_currentNbCard >= buyCard_targetNbCard && Data.GetItemTiers(card.weaponType, card.itemID) < Data.maxTransfoItem) ? icn_UpgradeCardState[1] : icn_UpgradeCardState[0];
    }

    public void Update_BuyCardPopup()
    {
        SelectCard sc = currentCardSelected.GetComponentInChildren<SelectCard>();
        string type = sc.weaponType == Data.WeaponType.Ship ? TextManager.translate["res_main_weapon"] : (sc.weaponType == Data.WeaponType.Actif ? TextManager.translate["res_active_weapon"] : TextManager.translate["res_passive_weapon"]);
        txt_evolve.text = TextManager.translate["res_buy_cards"].Replace("%1s", type);

        switch (sc.weaponType)
        {
            case Data.WeaponType.Ship:
                // Only ships copy the type and id onto the preview card here. UpdateState is
                // always passed both values.
                buyCards_cardPreview.weaponType = sc.weaponType;
                buyCards_cardPreview.itemID = sc.itemID;
                break;
            case Data.WeaponType.Actif:
                break;
            case Data.WeaponType.Passif:
                break;
        }
        buyCards_cardPreview.showNextTransfo = true;
        buyCards_cardPreview.UpdateState(sc.weaponType, sc.itemID); // Mise à jour des infos de la carte preview

        buyCard_currentNbCard = sc.weaponType == Data.WeaponType.Ship ? Data.I.pref_nbShip[sc.itemID] : (sc.weaponType == Data.WeaponType.Actif ? Data.I.pref_nbActif[sc.itemID] : Data.I.pref_nbPassif[sc.itemID]);
        buyCard_targetNbCard = Data.NbCardsRequired(sc.weaponType, sc.itemID);

        // At max tier the gauge is full and shows "MAX". Otherwise it shows the current and target
        // counts; for example, 7 of 10 reads "7/10" with the gauge at 0.7.
        if (Data.GetItemTiers(sc.weaponType, sc.itemID) >= Data.maxTransfoItem)
        {
            buyCard_txt_progress.text = "MAX";
            buyCard_lvGauge.value = 1f;
        }
        else
        {
            buyCard_txt_progress.text = buyCard_currentNbCard + "/" + buyCard_targetNbCard;
            buyCard_lvGauge.value = (float)buyCard_currentNbCard / (float)buyCard_targetNbCard;
        }
        buyCard_cardRarity = sc.weaponType == Data.WeaponType.Ship ? Data.GetShipRarity(sc.itemID) : (sc.weaponType == Data.WeaponType.Actif ? Data.GetActifRarity(sc.itemID) : Data.GetPassifRarity(sc.itemID));

        Update_BtnUpgrade(sc);

        // Offers 1 card, 2 cards, or exactly the number still missing. For example, 7 of 10 gives
        // {1, 2, 3}. With 12 of 10, the third entry is -2 and is clamped to 0 below.
        nbCardsToBuy = new int[] {

            1,
            2,
            buyCard_targetNbCard - buyCard_currentNbCard // Nb de cards restantes pour terminer
        };

        bool isMax = Data.GetItemTiers(sc.weaponType, sc.itemID) >= Data.maxTransfoItem;

        for (int i = 0; i < nbCardsToBuy.Length; ++i)
        {
            if (nbCardsToBuy[i] < 0)
            {
                nbCardsToBuy[i] = 0;
            }

            int price = isMax ? 0 : GetCardPrice(i);
            buyCard_txt_nbCardsToBuy[i].text = "x" + (isMax ? 0 : nbCardsToBuy[i]);
            buyCard_txt_crystalRequired[i].text = price.ToString();
            // A buy button is enabled only if cards are still missing, the quantity does not
            // overshoot the target, the crystals cover the price, and the tier is below max. For
            // example, at 9 of 10 only the 1-card button passes, since 2 would overshoot.
            btn_buyCard[i].interactable = buyCard_currentNbCard < buyCard_targetNbCard
                                            && nbCardsToBuy[i] <= buyCard_targetNbCard - buyCard_currentNbCard
                                            && Data.I.pref_crystals.val >= price
                                            && (!isMax);
        }
    }

    void Update_BuyCardsPrices(int value)
    {
        SelectCard sc = currentCardSelected.GetComponentInChildren<SelectCard>();
        bool isMax = Data.GetItemTiers(sc.weaponType, sc.itemID) >= Data.maxTransfoItem;
        // Runs on every crystal change while the popup is open. It rechecks affordability, the
        // missing-card state and the overshoot, using the nbCardsToBuy array from the last
        // Update_BuyCardPopup.
        for (int i = 0; i < nbCardsToBuy.Length; ++i)
        {
            int price = isMax ? 0 : GetCardPrice(i);
            btn_buyCard[i].interactable = buyCard_currentNbCard < buyCard_targetNbCard
                                            && nbCardsToBuy[i] <= buyCard_targetNbCard - buyCard_currentNbCard
                                            && Data.I.pref_crystals.val >= price
                                            && (!isMax);
        }
    }

    /// <summary>
    /// Explains a disabled buy button. Crystals are checked first, then max tier. The last two
    /// checks are independent, so both of their messages can be shown.
    /// </summary>
    public void BuyCardLocked(int id)
    {
        if (currentCardSelected == null)
        {
            return;
        }
        SelectCard sc = currentCardSelected.GetComponentInChildren<SelectCard>();
        bool isMax = Data.GetItemTiers(sc.weaponType, sc.itemID) >= Data.maxTransfoItem;
        int price = isMax ? 0 : GetCardPrice(id);
        if (Data.I.pref_crystals.val < price)
        {
            helpButton.ClickHelp(TextManager.translate["res_not_enough"].Replace("%1s", TextManager.translate["res_crystals"].ToLower()));
        }
        else if (isMax)
        {
            helpButton.ClickHelp(TextManager.translate["res_weapon_max"]);
        }
        else
        {
            if (buyCard_currentNbCard >= buyCard_targetNbCard)
            {
                helpButton.ClickHelp(TextManager.translate["res_weapon_maxCards"]);
            }
            if (buyCard_targetNbCard - buyCard_currentNbCard < nbCardsToBuy[id])
            {
                helpButton.ClickHelp(TextManager.translate["res_weapon_tooManyCards"]);
            }
        }
    }

    /// <summary>
    /// Example: rarity 2 and button 2 with 3 cards missing cost (40 + 20 × 2) × 3 = 240 crystals.
    /// </summary>
    int GetCardPrice(int id)
    {
        return (buyCard_baseCrystalRequired + buyCard_rarityStep * buyCard_cardRarity) * nbCardsToBuy[id];
    }

    /// <summary>
    /// Only the crystal balance is checked here. The quantity is whatever the last
    /// Update_BuyCardPopup stored for this button. After adding the cards, the gauge animation
    /// receives the new total, and the popup is rebuilt so the offered quantities shrink.
    /// </summary>
    public void BuyCard(int id)
    {
        SelectCard sc = currentCardSelected.GetComponentInChildren<SelectCard>();
        int price = GetCardPrice(id);
        if (Data.I.pref_crystals.val >= price)
        {
            Data.I.pref_crystals.val -= price;
            Data.AddWeapon(sc.weaponType, sc.itemID, nbCardsToBuy[id]);
            Data.I.Lib.gaugeAnim.IncrementGauge(sc.gaugeSlider, sc.txt_exp, sc.weaponType, sc.itemID, Data.I.pref_nb(sc.weaponType)[sc.itemID], nbCardsToBuy[id], false);
            PluginScript.Instance.track("ShipSelector/BuyCard/" + nbCardsToBuy[id] + "/" + sc.weaponType.ToString() + "/" + sc.itemID.ToString("D3"));
            Update_BuyCardPopup();

            CheckPastilleShipSelector();
            Update_BtnUpgrade(sc);
        }
    }

    /// <summary>
    /// Only ships have a DPS; other types return 0. Bullet weapons sum the dps of every item in
    /// every sequence of the current tier, using a fire rate of 1 / timeTick from the demo music
    /// grid. Weapons without bullet tiers use the damage of the plasmaSize component on the current
    /// tier's laser. The total is rounded to an int.
    /// </summary>
    int GetCardDPS(SelectCard card)
    {
        if (card.weaponType == Data.WeaponType.Ship)
        {
            float dps = 0f;
            if (GameLib.I.l_weapons[card.itemID].tiers.Count > 0)
            {
                BulletWeaponMultiSeq l_weaponSequence = GameLib.I.l_weapons[card.itemID].tiers[Data.GetItemTiers(card.weaponType, card.itemID)].seqs;
                for (int i = 0; i < l_weaponSequence.Count; ++i)
                {
                    for (int j = 0; j < l_weaponSequence[i].ItemsLength; ++j)
                    {
                        dps += l_weaponSequence[i].getItem(j).dps(1f / PapierAMusique.I(PapierAMusique.Mode.Demo).timeTick);
                    }
                }
            }
            else
            {
                dps = GameLib.I.l_weapons[card.itemID].tiersLaser[Data.GetItemTiers(card.weaponType, card.itemID)].GetComponentInChildren<plasmaSize>(true).damage;
            }
            return Mathf.RoundToInt(dps);
        }
        return 0;
    }
    public void UpgradeCard()
    {
        if (currentCardSelected == null || !pan_shipSelector.activeSelf)
        {
            return;
        }

        SelectCard sc = currentCardSelected.GetComponentInChildren<SelectCard>();
        int nbCards = sc.weaponType == Data.WeaponType.Ship ? Data.I.pref_nbShip[sc.itemID] : (sc.weaponType == Data.WeaponType.Actif ? Data.I.pref_nbActif[sc.itemID] : Data.I.pref_nbPassif[sc.itemID]);
        int req = Data.NbCardsRequired(sc.weaponType, sc.itemID);

        // Returns silently when the tier is already max or cards are short. UpgradeLocked covers
        // the message for those cases.
        if (Data.GetItemTiers(sc.weaponType, sc.itemID) >= Data.maxTransfoItem || nbCards < req)
        {
            return;
        }


        switch (sc.weaponType)
        {
            case Data.WeaponType.Ship:
                // Consumes req - 1 cards and raises the tier by one. For example, 10 cards with 10
                // required leave 1 card afterward.
                Data.I.pref_nbShip[sc.itemID] -= req - 1;
                Data.I.pref_tiersShip[sc.itemID]++;
                Data.I.pref_quests_CountMainWeaponUpgrade.val++;
                break;
            case Data.WeaponType.Actif:
                Data.I.pref_nbActif[sc.itemID] -= req - 1;
                Data.I.pref_tiersActif[sc.itemID]++;
                Data.I.pref_quests_CountActifUpgrade.val++;
                break;
            case Data.WeaponType.Passif:
                Data.I.pref_nbPassif[sc.itemID] -= req - 1;
                Data.I.pref_tiersPassif[sc.itemID]++;
                Data.I.pref_quests_CountPassifUpgrade.val++;
                break;
        }
        // The icons are rebuilt for the new tier. The pool may be sorted, so its card is found by
        // item id.
        if (sc.weaponType == Data.WeaponType.Ship && GameLib.I.l_weapons[sc.itemID].tiers.Count > 0)
        {
            sc.weaponIcon.weaponIndex = sc.itemID;
            sc.weaponIcon.tierIndex = Data.GetItemTiers(sc.weaponType, sc.itemID);
            sc.weaponIcon.Reset();

            SelectCard card = cards.Find(c => c.itemID == sc.itemID);
            card.weaponStaticIcon.weaponIndex = sc.itemID;
            card.weaponStaticIcon.tierIndex = Data.GetItemTiers(sc.weaponType, sc.itemID);
            card.weaponStaticIcon.Reset();

        }

        sc.UpdateState(sc.weaponType, sc.itemID);

        bool haveMainUpgradable = false;
        bool haveActiveUpgradable = false;
        for (int i = 0; i < cards.Count; ++i)
        {
            if (cards[i].weaponType == sc.weaponType && cards[i].itemID == sc.itemID)
            {
                cards[i].UpdateState(sc.weaponType, sc.itemID);
            }
            if (HaveUpgradableMain(i))
            {
                haveMainUpgradable = true;
            }
            if (HaveUpgradableActive(i))
            {
                haveActiveUpgradable = true;
            }
        }

        pastilleQuests.haveUpgradableMain = haveMainUpgradable;
        pastilleQuests.haveUpgradableActive = haveActiveUpgradable;

        // After the tier change, the level-up price, card target and DPS may all change, so they
        // are recomputed here rather than reused.
        int level = Data.GetItemLevel(sc.weaponType, sc.itemID);

        int upgradePrice = Data.NbCoinsRequired(sc.weaponType, sc.itemID);
        buyCard_currentNbCard = sc.weaponType == Data.WeaponType.Ship ? Data.I.pref_nbShip[sc.itemID] : (sc.weaponType == Data.WeaponType.Actif ? Data.I.pref_nbActif[sc.itemID] : Data.I.pref_nbPassif[sc.itemID]);
        buyCard_targetNbCard = Data.NbCardsRequired(sc.weaponType, sc.itemID);
        txt_lvUpPrice.text = upgradePrice.ToString();
        btn_levelUp.interactable = Data.I.pref_coins.val >= upgradePrice && level < Data.maxLevelItem;

        PluginScript.Instance.track("ShipSelector/Upgrade/" + sc.weaponType.ToString() + "/" + sc.itemID.ToString("D3") + "/Tier-" + (Data.GetItemTiers(sc.weaponType, sc.itemID) + 1));

        if (pan_buyCards.activeSelf)
        {
            Update_BuyCardPopup();
        }
        Update_BtnUpgrade(sc);

        txt_weaponDPS.text = GetCardDPS(sc).ToString();
        RouletteShop.ItemType itemType = RouletteShop.Convert(sc.weaponType);
        // Shows the reward popup for the evolved item without granting it again.
        giftsParam.JustDisplay(itemType, sc.itemID, 1);
    }

    /// <summary>
    /// Re-reads the card counts before choosing the message, so the cached fields are correct
    /// afterward too.
    /// </summary>
    public void UpgradeLocked()
    {
        if (currentCardSelected == null || !pan_shipSelector.activeSelf)
        {
            return;
        }
        SelectCard sc = currentCardSelected.GetComponentInChildren<SelectCard>();
        bool ismax = Data.GetItemTiers(sc.weaponType, sc.itemID) >= Data.maxTransfoItem;
        buyCard_currentNbCard = sc.weaponType == Data.WeaponType.Ship ? Data.I.pref_nbShip[sc.itemID] : (sc.weaponType == Data.WeaponType.Actif ? Data.I.pref_nbActif[sc.itemID] : Data.I.pref_nbPassif[sc.itemID]);
        buyCard_targetNbCard = Data.NbCardsRequired(sc.weaponType, sc.itemID);

        if (buyCard_currentNbCard < buyCard_targetNbCard && !ismax)
        {
            helpButton.ClickHelp(TextManager.translate["res_not_enough_cards"]);
        }
        else if (Data.GetItemTiers(sc.weaponType, sc.itemID) >= Data.maxTransfoItem || ismax)
        {
            helpButton.ClickHelp(TextManager.translate["res_weapon_max"]);
        }
    }

    public void ClickHelp_LevelUp()
    {
        helpButton.ClickHelp(TextManager.translate["res_help_levelup"]);
    }

    public void ClickHelp_Upgrade()
    {
        SelectCard sc = currentCardSelected.GetComponentInChildren<SelectCard>();
        string type = sc.weaponType == Data.WeaponType.Ship ? TextManager.translate["res_main_weapon"] : (sc.weaponType == Data.WeaponType.Actif ? TextManager.translate["res_active_weapon"] : TextManager.translate["res_passive_weapon"]);
        helpButton.ClickHelp(TextManager.translate["res_help_upgrade"].Replace("%1s", type));
    }

    // Home Links
    public void BackToHome()
    {
        // Hides the top bar, slide menus, quests, daily gift and shop, then shows the home panel.
        LevelSelector.I.pan_TopUI.SetActive(false);
        MainMenu_UI(false);
        pan_quests.SetActive(false);
        pan_dailyGift.SetActive(false);
        pan_shop.SetActive(false);
        pan_backToHome.SetActive(true);
    }
    public void BotSlider_CallBack()
    {
        // Compares the slider value exactly with the fourth stop, 3 / (nbPos - 1). For example,
        // with 5 stops that is 0.75. The shop tutorial step is requested only when no tutorial
        // panel is already showing.
        if (swm_botUI.positionID == 3 && swm_botUI.slider.value == 1f / (swm_botUI.nbPos - 1) * 3)
        {
            if (alreadyCheckTutoShop)
            {
                return;
            }
            if (!tuto.pan_base.activeSelf)
            {
                tuto.Tuto_NextStep(Tuto.TutoType.Shop, false);
            }
        }
        else
        {
            alreadyCheckTutoShop = false;
        }
    }

    public void LoadHome()
    {
        LoadingScreen.Go_LoadingScreen(LoadingScreen.LoadingTo.Home);
    }

    public void ShowQuit()
    {
        PluginScript.Instance.track("Config/Quit");
        pan_quit.SetActive(true);
    }

    public void QuitYes()
    {
        CommonAnalytics.TrackQuitYes();
        Application.Quit();
    }

    public void QuitNo()
    {
        CommonAnalytics.TrackQuitNo();
        pan_quit.SetActive(false);
    }

    /// <summary>
    /// A main weapon counts as upgradable when its id is a valid ship, it is owned, its tier is
    /// below max, it is not equipped in any of the current configuration's three main slots, and
    /// its card count has reached the requirement.
    /// </summary>
    bool HaveUpgradableMain(int id)
    {
        return id < Data.nbShips && Data.GetItemTiers(Data.WeaponType.Ship, id) >= 0 && Data.GetItemTiers(Data.WeaponType.Ship, id) < Data.maxTransfoItem
            && Data.I.pref_configMain1[Data.I.pref_currentConfig.val] != id && Data.I.pref_configMain2[Data.I.pref_currentConfig.val] != id && Data.I.pref_configMain3[Data.I.pref_currentConfig.val] != id
            && !(Data.I.pref_nb(Data.WeaponType.Ship)[id] < Data.NbCardsRequired(Data.WeaponType.Ship, id));
    }
    /// <summary>
    /// Same rule for actives, except there is no equipped check, so an equipped active can still
    /// raise the badge.
    /// </summary>
    bool HaveUpgradableActive(int id)
    {
        return id < Data.nbActifs && Data.GetItemTiers(Data.WeaponType.Actif, id) >= 0 && Data.GetItemTiers(Data.WeaponType.Actif, id) < Data.maxTransfoItem
            && !(Data.I.pref_nb(Data.WeaponType.Actif)[id] < Data.NbCardsRequired(Data.WeaponType.Actif, id));
    }

    /// <summary>
    /// Recomputes both badge flags. The loop runs over the pool size, which is the largest item
    /// count, so every ship and active id is checked.
    /// </summary>
    void CheckPastilleShipSelector()
    {
        bool haveMainUpgradable = false;
        bool haveActiveUpgradable = false;
        for (int i = 0; i < cards.Count; ++i)
        {
            if (HaveUpgradableMain(i))
            {
                haveMainUpgradable = true;
            }
            if (HaveUpgradableActive(i))
            {
                haveActiveUpgradable = true;
            }
        }
        pastilleQuests.haveUpgradableMain = haveMainUpgradable;
        pastilleQuests.haveUpgradableActive = haveActiveUpgradable;
    }
}
