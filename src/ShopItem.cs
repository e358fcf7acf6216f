/*
 * Shows one shop or roulette reward as a card. UpdateState copies the given config into itemConfig
 * and settles its rarity. It then sets the background sprite and the rarity colour, and lays the
 * card out in one of two ways: coins, crystals and exp get an amount label beside an icon or exp
 * text, while other types get a full-size icon. Ships and weapons also get a SelectCard spawned by
 * NewCard. The forceWidth calls pass through to that spawned card, or hold a width in toRewidth
 * until a card exists.
 */
using static RouletteShop;
using UnityEngine;
using UnityEngine.UI;

public class ShopItem : MonoBehaviour
{
    //---------------------------------------------------------------------
    // utilisé surtout pour itemConfig qui est généralement alimenté via des ItemConfig instanciés en dur via l'inspecteur
    [Header ("Item Data")]
    public ItemConfig itemConfig;
    /// <summary>
    /// When true, UpdateState and NewCard hide BG_roulette, and UpdateState zeroes card_BG's
    /// offsets.
    /// </summary>
    public bool isPrevisu;

    //---------------------------------------------------------------------
    [Header ("Card Config")]
    public Image BG_roulette;
    public Image card_BG;
    public Image card_BG_bord;
    public Image card_ICN;

    public Text card_Desc;
    public Text txt_exp;

    public GameObject doubleCard;

    public SelectCard cardPrefab;

    /// <summary>
    /// Reads as false and ignores writes while no card exists.
    /// </summary>
    public bool forceMyWidth
    {
        get { return (currentCard) ? currentCard.forceMyWidth : false; }
        set { if (currentCard) currentCard.forceMyWidth = value; }
    }

    /// <summary>
    /// -1 means no width is waiting. forceWidth(float) sets it when there is no card, NewCard
    /// applies it to the next card, and nothing resets it, so every later card gets it too.
    /// </summary>
    float toRewidth = -1;

    /// <summary>
    /// Does nothing when there is no card; unlike the float overload, it stores nothing for later.
    /// </summary>
    public void forceWidth()
    { if (currentCard) currentCard.forceWidth(); }
    public void forceWidth(float w)
    {
        if (currentCard)
            currentCard.forceWidth(w);
        else
            toRewidth = w;
    }

    public SelectCard currentCard { get; private set; }
    /// <summary>
    /// Uses itemConfig.itemID, so it must run after UpdateState has copied the config. At the end
    /// it hides card_ICN's own image and the border, so only the spawned card shows.
    /// </summary>
    void NewCard(Data.WeaponType kind)
    {
        // Oui, c'est smooth.
        card_ICN.rectTransform.offsetMin = new Vector2(0, 0);
        card_ICN.rectTransform.offsetMax = new Vector2(0, 0);

        // The card is spawned at the origin and then re-parented, so its scale and local position
        // are reset to sit inside card_ICN.
        currentCard = Object.Instantiate(cardPrefab, Vector3.zero, Quaternion.identity);
        currentCard.transform.SetParent(card_ICN.transform);
        currentCard.transform.localScale = Vector3.one;
        currentCard.transform.localPosition = Vector3.zero;

        // Anchors from 0 to 1 with zero offsets stretch the card over the whole icon rect.
        RectTransform cardRect = currentCard.GetComponent<RectTransform>();
        cardRect.anchorMax = Vector2.one;
        cardRect.anchorMin = Vector2.zero;
        cardRect.offsetMax = cardRect.offsetMin = Vector2.zero;

        currentCard.isPrevisu = false;
        currentCard.isStaticPrevisu = true;
        currentCard.isSimpleCard = true;

        // The card sizes itself only when no width is waiting; otherwise the stored width is
        // applied after UpdateState.
        if (toRewidth == -1) currentCard.forceMyWidth = true;
        // A negative tier turns on showNextTransfo, and this is set before the card's UpdateState
        // runs.
        if (Data.GetItemTiers(kind, itemConfig.itemID) < 0) currentCard.showNextTransfo = true;
        currentCard.UpdateState(kind, itemConfig.itemID);
        currentCard.forceWidth(toRewidth);
        // Usage icons, gauge and level badge are hidden and advBtn is disabled, leaving a
        // display-only card.
        currentCard.icn_used_actifs.SetActive(false);
        currentCard.icn_used_ship.SetActive(false);
        currentCard.gauge.SetActive(false);
        currentCard.pastilleLevel.gameObject.SetActive(false);
        currentCard.advBtn.enabled = false;
        card_ICN.enabled = false;
        card_BG_bord.enabled = false;
        BG_roulette.enabled = !isPrevisu;
    }

    //---------------------------------------------------------------------
    public void UpdateState(ItemConfig config, bool goodJob = false)
    {
        // Copies field by field into the existing itemConfig, which therefore must not be null.
        itemConfig.itemType = config.itemType;
        itemConfig.itemID = config.itemID;
        itemConfig.itemAmount = config.itemAmount;

        // For these four types the rarity comes from Data.getRarity and is also written back into
        // the caller's config; other types keep the rarity they were given.
        if (config.itemType == ItemType.Ship || config.itemType == ItemType.ActivWeapon || config.itemType == ItemType.PassivWeapon || config.itemType == ItemType.Avatar)
            itemConfig.itemRarity = config.itemRarity = Data.getRarity(config.itemType, config.itemID, 0);
        else
            itemConfig.itemRarity = config.itemRarity;

        // Rarities outside 0 to 2 are only logged, with type and ID; the update goes on and
        // GetRarityColor receives the out-of-range value.
        if (itemConfig.itemRarity < 0 || itemConfig.itemRarity >= 3) // checker les problèmes
        {
            Debug.LogError(config.itemType + " " + config.itemID);
        }

        BG_roulette.enabled = !isPrevisu;
        if (isPrevisu) card_BG.rectTransform.offsetMin = card_BG.rectTransform.offsetMax = Vector2.zero;
        card_BG.sprite = Data.I.Lib.GetCardBG((int)config.itemType);
        card_BG.color = card_BG_bord.color = Data.I.Lib.GetRarityColor(itemConfig.itemRarity, SpritesLib.ColorFor.Card);
        card_ICN.sprite = Data.I.Lib.Get(config.itemType, config.itemID);
        card_ICN.rectTransform.pivot = new Vector2(0.5f, 0.5f);

        // Currency, exp and consumable rewards can show doubleCard, unless goodJob is set.
        bool needBonusSlot = this.itemConfig.itemType == ItemType.Coins || this.itemConfig.itemType == ItemType.Crystals
         || this.itemConfig.itemType == ItemType.Consommable || this.itemConfig.itemType == ItemType.Exp || this.itemConfig.itemType == ItemType.RandomConso;

        // Both branches disable card_BG; goodJob only decides whether doubleCard is forced hidden.
        if (goodJob)
        {
            this.doubleCard.SetActive(false);
            this.card_BG.enabled = false;
        }
        else
        {
            this.doubleCard.SetActive(needBonusSlot);
            this.card_BG.enabled = false;
        }
        card_BG_bord.gameObject.SetActive(itemConfig.itemType == ItemType.Ship);

        // The previous card is removed on every update, so only the newest SelectCard stays under
        // card_ICN.
        if (currentCard)
            Destroy(currentCard.gameObject);

        // Amount layout: a "+N" label on the left of a 0.35 to 0.65 vertical band, with the icon
        // (or the exp text for Exp) to its right.
        if (config.itemType == ItemType.Coins || config.itemType == ItemType.Crystals || config.itemType == ItemType.Exp)
        {
            card_ICN.enabled = config.itemType != ItemType.Exp;
            this.txt_exp.gameObject.SetActive(config.itemType == ItemType.Exp);
            this.card_Desc.text = "+" + config.itemAmount;
            this.card_Desc.gameObject.SetActive(true);

            // The length includes the "+". For 250, "+250" has length 4, so the label spans 0 to
            // 0.6 and the icon starts at 0.6 with a centred pivot. For 50, "+50" has length 3, so
            // the label ends at 0.5 and the icon pivots on its left edge.
            bool lenghtGreaterThan3 = card_Desc.text.Length > 3;

            card_Desc.rectTransform.anchorMin = new Vector2(0f, 0.35f);
            card_Desc.rectTransform.anchorMax = new Vector2(lenghtGreaterThan3 ? 0.6f : 0.5f, 0.65f);
            card_Desc.rectTransform.pivot = new Vector2(0.5f, 0.5f);
            card_Desc.rectTransform.offsetMin = new Vector2(5f, 0);
            card_Desc.rectTransform.offsetMax = Vector2.zero;
            card_Desc.alignment = TextAnchor.MiddleRight;

            // The icon and the exp text share the same anchors and pivot, inset 10 units on each
            // side horizontally, so whichever is visible lands in the same place.
            card_ICN.rectTransform.pivot = txt_exp.rectTransform.pivot = new Vector2((lenghtGreaterThan3) ? 0.5f : 0f, .5f);
            card_ICN.rectTransform.anchorMin = txt_exp.rectTransform.anchorMin =
                new Vector2(lenghtGreaterThan3 ? 0.6f : 0.5f, card_Desc.rectTransform.anchorMin.y);
            card_ICN.rectTransform.anchorMax = txt_exp.rectTransform.anchorMax =
                new Vector2(1, card_Desc.rectTransform.anchorMax.y);
            card_ICN.rectTransform.offsetMin = txt_exp.rectTransform.offsetMin =
                new Vector2(10, card_Desc.rectTransform.offsetMin.y);
            card_ICN.rectTransform.offsetMax = txt_exp.rectTransform.offsetMax =
                new Vector2(-10, card_Desc.rectTransform.offsetMax.y);
        }
        else
        {
            // The count is shown as "xN" only above 1, in a strip along the bottom.
            if (config.itemAmount > 1)
            {
                card_Desc.text = "x" + config.itemAmount;
                card_Desc.gameObject.SetActive(true);

                card_Desc.rectTransform.anchorMin = new Vector2(0.5f, 0);
                card_Desc.rectTransform.anchorMax = new Vector2(1, 0);
                card_Desc.rectTransform.pivot = new Vector2(0.5f, 0f);
                card_Desc.rectTransform.offsetMax = card_Desc.rectTransform.offsetMin = Vector2.zero;
                // Both y anchors are 0, so sizeDelta.y is the absolute height: one third of
                // card_BG's height.
                card_Desc.rectTransform.sizeDelta = new Vector2(card_Desc.rectTransform.sizeDelta.x, card_BG.
                    rectTransform.rect.size.y / 3f);

                // Moving it to the last sibling draws the label over the card and icon.
                card_Desc.transform.SetSiblingIndex(card_Desc.transform.parent.childCount - 1);
            }
            else
            {
                card_Desc.gameObject.SetActive(false);
            }
            this.txt_exp.gameObject.SetActive(false);

            card_ICN.rectTransform.anchorMin = new Vector2(0f, 0.0f);
            card_ICN.rectTransform.anchorMax = new Vector2(1, 1f);

            // Ships and weapons get a SelectCard, avatars an icon inset by 2, and consumables and
            // tokens an icon inset by 10. Any other type keeps the icon offsets and enabled state
            // left by the previous update.
            switch (itemConfig.itemType)
            {
                case ItemType.Ship:
                    NewCard(Data.WeaponType.Ship);
                    break;
                case ItemType.ActivWeapon:
                    NewCard(Data.WeaponType.Actif);
                    break;
                case ItemType.PassivWeapon:
                    NewCard(Data.WeaponType.Passif);
                    break;
                case ItemType.Avatar:
                    card_ICN.rectTransform.offsetMin = new Vector2(2, 2);
                    card_ICN.rectTransform.offsetMax = new Vector2(-2, -2);
                    card_ICN.enabled = true;
                    break;
                case ItemType.Consommable:
                case ItemType.RandomConso:
                    card_ICN.rectTransform.offsetMin = new Vector2(10, 10);
                    card_ICN.rectTransform.offsetMax = new Vector2(-10, -10);
                    card_ICN.enabled = true;
                    break;
                case ItemType.Token:
                    card_ICN.rectTransform.offsetMin = new Vector2(10, 10);
                    card_ICN.rectTransform.offsetMax = new Vector2(-10, -10);
                    card_ICN.enabled = true;
                    break;
            }
        }
    }
}
