/*
 * Runs the menu top bar: the avatar picker, the XP gauge, buying coins with crystals or a rewarded
 * video, and buying crystal packs through the in-app plugin. Awake builds the avatar buttons once.
 * OnEnable subscribes to the XP and crystal preferences and the plugin's purchase and price
 * events, and OnDisable and OnDestroy undo this. The chosen coin amount and its crystal price live
 * in two fields that Update_Values refreshes and the buy button reads. When IsAmazon reports true,
 * the in-app parts return early.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class TopUI : MonoBehaviour {

	static TopUI _i = null;
	public static TopUI I {
		get {
			if(_i == null) {
				_i = FindObjectOfType<TopUI>();
			}
			return _i;
		}
	}


	[Header("Avatar Selector")]
	public GameObject prefab_avatar;

	public Image currentAvatar;
	public int currentProposition;

	public List<SelectAvatar> btn_avatars;

	public GameObject popup_avatarSelector;
	public Transform gridSelector;
	public Transform crossSelection;
	private Transform currentAvatarSelected;

	public bool isPreLevelTopUI = false;


	/// <summary>
	/// Crystal counts by pack index; the same index selects the pack's plugin entry, its count
	/// label and its price label.
	/// </summary>
	private int[] inapp_nbCrystals = { 200, 900, 2200 };

	[Header("Shop")]
	public GameObject popup_buyCoins;
	public Text txt_buyCoins;

	private int videoAddCoins = 2000;

	public GameObject popup_buyCrystals;
	public Text txt_buyCrystals;

	public Text txt_buyCoinsWithVideo;
	public GameObject btn_buyCoinsWithVideo;
	public AdvancedButton btn_buyCoinsWithCrystals;

	public Text[] txt_inApp_nbCrystals;

	public Text[] txt_inAppPrices;

	private int nbCoinsToBuy;
	private int maxCoinsToBuy = 80000;
	private int minCoinsToBuy = 600;
	private int coinsIncrement = 600;

	private int crystalsToPay;

	public Text txt_nbCoins;
	public Text txt_nbCoinsToBuy;
	public Text txt_nbCrystals;

	/// <summary>
	/// Because the product is floored, 600 coins cost 1 crystal and 80000 coins cost 133.
	/// </summary>
	private float coef_cointToCrystals = 0.001667f;

	[Header("Player XP")]
	public Slider xpGauge;
	public Text txt_playerLevel;

	[Header("Others")]
	public UI ui;

	public PopupReward giftsParam;
	public GameObject pan_popupGift;
	public HelpButton helpButton;

	void Awake() {
		Init(true);
	}

	/// <summary>
	/// Clicking the button while it is disabled reaches NotEnoughCrystals through OnClickDisabled.
	/// </summary>
	void CrystalValueChanged(int value) {
		btn_buyCoinsWithCrystals.interactable = value >= crystalsToPay;
	}

	public void NotEnoughCrystals() {
		helpButton.ClickHelp(TextManager.translate["res_not_enough"].Replace("%1s", TextManager.translate["res_crystals"].ToLower()));
	}


	void Init_InApp() {
		if (AndroidPlugin.Core.IsAmazon()) return ;
		for (int i = 0; i < txt_inApp_nbCrystals.Length; ++i) {
			txt_inApp_nbCrystals[i].text = inapp_nbCrystals[i].ToString();
		}

		for (int i = 0; i < PluginScript.Instance.listInApp.Count; ++i) {
			// Known prices show at once; the others show the pay label with an empty price until
			// InAppPrice reports one.
			if (PluginScript.Instance.listInApp[i].price != null && PluginScript.Instance.listInApp[i].price != "") {
				InAppPrice_CallBack(PluginScript.Instance.listInApp[i].identifier, PluginScript.Instance.listInApp[i].price);
			} else {
				txt_inAppPrices[i].text = TextManager.translate["res_pay"].Replace("%1s", string.Empty); 
			}
		}
	}

	void AddOnChange() {
		Data.I.pref_playerExp.onchange += Update_XpGauge;
		// Called once right away so the gauge matches the stored XP before any change event.
		Update_XpGauge(Data.I.pref_playerExp.val);

		Data.I.pref_crystals.onchange += CrystalValueChanged;
		btn_buyCoinsWithCrystals.OnClickDisabled.AddListener(NotEnoughCrystals);

		if (AndroidPlugin.Core.IsAmazon()) return ;
		PluginScript.Instance.InAppTransaction += InApp_CallBack;
		PluginScript.Instance.InAppPrice += InAppPrice_CallBack;
	}

	void RemoveOnChange() {
		// Unsubscribing is skipped when Data or the plugin instance is missing or destroyed.
		if (Data.I) {
			Data.I.pref_playerExp.onchange -= Update_XpGauge;
			Data.I.pref_crystals.onchange -= CrystalValueChanged;
		}
		btn_buyCoinsWithCrystals.OnClickDisabled.RemoveListener(NotEnoughCrystals);

		if (AndroidPlugin.Core.IsAmazon()) return ;
		if (PluginScript.Instance) {
			PluginScript.Instance.InAppTransaction -= InApp_CallBack;
			PluginScript.Instance.InAppPrice -= InAppPrice_CallBack;
		}
	}

	void OnEnable() {
		AddOnChange();
		Init_InApp();
	}

	void OnDisable() {
		RemoveOnChange();
	}

	void OnDestroy() {
		RemoveOnChange();
	}

	void Update_XpGauge(int value) {
		txt_playerLevel.text = TextManager.translate["res_level"].Replace("%1s", Data.GetPlayerLevel(value).ToString());
		// The float casts keep the fraction of XpPerPlayerLevel from truncating to 0.
		xpGauge.value = (float)Data.GetCurrentXp(value) / (float)Data.XpPerPlayerLevel;
		if (MainMenu.I) MainMenu.I.Check_ConfigLocked();
	}

	/// <summary>
	/// The video text is set before the isPreLevelTopUI check, so a pre-level bar gets only that;
	/// with first set, one button is created per avatar in the library, and later calls only
	/// refresh existing buttons.
	/// </summary>
	void Init(bool first = false) {
		if (first) txt_buyCoinsWithVideo.text = "+" + videoAddCoins;
		if (isPreLevelTopUI) return;
		if (first) {
			currentAvatar.sprite = Data.I.Lib.GetAvatar(Data.I.pref_currentAvatar.val);
			for (int i = 0; i < Data.I.Lib.l_avatars.Length; ++i) {
				GameObject item = Instantiate(prefab_avatar, Vector3.zero, Quaternion.identity);
				SelectAvatar select = item.GetComponent<SelectAvatar>();
				item.transform.SetParent(gridSelector);
				item.transform.localScale = Vector3.one;
				select.config.itemType = RouletteShop.ItemType.Avatar;
				select.config.itemID = i;
				select.config.itemRarity = Data.GetAvatarRarity(i);
				select.config.itemAmount = 1;
				select.advBtn.ui = ui;
				select.UpdateState();
				btn_avatars.Add(select);
			}
		} else {
			for (int i = 0; i < btn_avatars.Count; ++i) {
				btn_avatars[i].UpdateState();
			}
		}

		// on resize la grid
		RectTransform r = gridSelector.GetComponent<RectTransform>();
		var layerGroup = gridSelector.GetComponent<UnityEngine.UI.GridLayoutGroup>();
		// Sized for three columns: 10 avatars give 4 rows, so the height is 4 cells, 3 spacings
		// and the top and bottom padding.
		int nbRows = Mathf.CeilToInt(Data.nbAvatars / 3.0f);
		r.sizeDelta = new Vector2(r.sizeDelta.x, layerGroup.cellSize.y * nbRows + layerGroup.spacing.y * (nbRows - 1) +
			 layerGroup.padding.top + layerGroup.padding.bottom);
	}
		
	public void Select() {
		Data.I.pref_currentAvatar.val = currentProposition;
		currentAvatar.sprite = Data.I.Lib.GetAvatar(currentProposition);
		popup_avatarSelector.SetActive(false);
	}

	public void ReposCrossSelect(Transform targetAvatar) {
		// Only x and y are copied; the cross's local z becomes 0.
		crossSelection.localPosition = (Vector2)targetAvatar.localPosition;
	}

	public void ClickAvatar() {
		Init(false);
		SortAvatarList();
		popup_avatarSelector.SetActive(true);
		// The cross moves only once the sort has found the current avatar's button.
		if (currentAvatarSelected != null) StartCoroutine(WaitFrame_ReposCross());
	}

	void SortAvatarList() {
		// Avatars with a positive pref_avatars count come first, each group in ID order; each
		// button then takes sibling index i + 1.
		btn_avatars = btn_avatars.OrderByDescending(p => Data.I.pref_avatars[p.config.itemID] > 0).ThenBy(p => p.config.itemID).ToList();
		for (int i = btn_avatars.Count - 1; i >= 0; --i) {
			btn_avatars[i].transform.SetSiblingIndex(i + 1);
			if (btn_avatars[i].config.itemID == Data.I.pref_currentAvatar.val) currentAvatarSelected = btn_avatars[i].transform;
		}
	}

	IEnumerator WaitFrame_ReposCross() {
		// The wait lets the grid layout place the reordered buttons before the selected one's
		// position is copied.
		yield return new WaitForSeconds(0.25f);
		ReposCrossSelect(currentAvatarSelected);
	}


	public void HidePopup() {
		popup_avatarSelector.SetActive(false);
	}

	public void Popup_BuyCoins(bool show) {
		if (show) {
			txt_buyCoins.text = TextManager.translate["res_buyByKind"].Replace("%1s", TextManager.translate["res_coins"]);
			// Each opening resets the amount to the minimum and shows the video offer only when an
			// ad is ready.
			nbCoinsToBuy = minCoinsToBuy;
			btn_buyCoinsWithVideo.SetActive(VideoReward.Instance.IsReady());
			Update_Values();
		}

		popup_buyCoins.SetActive(show);
	}

	public void Popup_BuyCrystals(bool show) {
		if (show) {
			txt_buyCrystals.text = TextManager.translate["res_buyByKind"].Replace("%1s", TextManager.translate["res_crystals"]);
		}

		popup_buyCrystals.SetActive(show);
	}

	public void ChangeCoinsAmount(bool increment) {
		if (increment) {
			nbCoinsToBuy += coinsIncrement;
			// Clamped to 600..80000: an increment from 79800 is capped at 80000, and a decrement
			// from there gives 79400.
			if (nbCoinsToBuy > maxCoinsToBuy) nbCoinsToBuy = maxCoinsToBuy;
		} else {
			nbCoinsToBuy -= coinsIncrement;
			if (nbCoinsToBuy < minCoinsToBuy) nbCoinsToBuy = minCoinsToBuy;
		}
		Update_Values();
	}

	void Update_Values() {
		crystalsToPay = Convert_CoinsToCrystals(nbCoinsToBuy);

		txt_nbCoins.text = nbCoinsToBuy.ToString();
		txt_nbCrystals.text = crystalsToPay.ToString();

		txt_nbCoinsToBuy.text = TextManager.translate["res_buy"].Replace("%1s", nbCoinsToBuy.ToString());
		// Re-evaluates the buy button because the price has just changed.
		CrystalValueChanged(Data.I.pref_crystals.val);
	}

	public void BuyCoinsWithVideo() {
		if (VideoReward.Instance.IsReady()) {
			PluginScript.Instance.track("BuyCoins/Video");
			VideoReward.Instance.Show(CallBack_VideoBuyCoins);
		} else {
			helpButton.ClickHelp(TextManager.translate["res_UnityAds_novideoavaible"]);
			// The offer stays hidden until the popup opens again with an ad ready.
			btn_buyCoinsWithVideo.SetActive(false);
		}
	}

	public void CallBack_VideoBuyCoins(ShowResult Result) {
		// Only a finished video grants the 2000 coins; failed and skipped views show the same
		// message.
		switch (Result) {
			case ShowResult.Failed:
				helpButton.ClickHelp(TextManager.translate["res_UnityAds_novideoavaible"]);
				CommonAnalytics.TrackUnityAdsFailed ("BuyCoins");
			break;
			case ShowResult.Skipped:
				helpButton.ClickHelp(TextManager.translate["res_UnityAds_novideoavaible"]);
				CommonAnalytics.TrackUnityAdsSkipped ("BuyCoins");
			break;
			case ShowResult.Finished:
				giftsParam.DisplayAndGive(RouletteShop.ItemType.Coins, 0, videoAddCoins);
				CommonAnalytics.TrackUnityAdsReward ("BuyCoins");
			break;
		}
	}

	public void BuyCoinsWithCrystals() {
		// Spending waits on this balance check; D5 zero-pads the tracked amount, so 600 becomes
		// Coins-x00600.
		if (Data.I.pref_crystals.val >= crystalsToPay) {
			Data.I.pref_crystals.val -= crystalsToPay;
			giftsParam.DisplayAndGive(RouletteShop.ItemType.Coins, 0, nbCoinsToBuy);
			PluginScript.Instance.track("BuyCoins/Crystals/Coins-x" + nbCoinsToBuy.ToString("D5"));
		} else {
			NotEnoughCrystals();
		}
	}

	int Convert_CoinsToCrystals(int nbCoins) {
		int crystals = Mathf.FloorToInt(nbCoins * coef_cointToCrystals);
		// Any positive amount costs at least 1 crystal.
		if (crystals <= 0 && nbCoins > 0) crystals = 1;
		return (crystals);
	}

	public void BuyCrystals(int id) {
		if (AndroidPlugin.Core.IsAmazon()) return ;
		// The pack index selects both the lowercased plugin identifier and the crystal count used
		// in the tracking texts.
		string sku = PluginScript.Instance.listInApp[id].identifier.ToLower();
		string log = string.Empty;
		log = "Try buy " + inapp_nbCrystals[id].ToString() + " crystals";
		CommonAnalytics.TrackTryBuy (inapp_nbCrystals[id].ToString ("D3") + " Crystals");
		PluginScript.Instance.BuyFeature(sku, "buy " + log);
	}

	/// <summary>
	/// Bought, restored and refunded purchases grant the crystals of the pack whose identifier
	/// matches case-insensitively, and only these reach the pref_inAppBuyed increment; the rest
	/// show the failure message.
	/// </summary>
	public void InApp_CallBack(bool buyed, PluginProps.InAppType type, string id) {
		if (AndroidPlugin.Core.IsAmazon()) return ;
		if(!buyed) {
			CommonAnalytics.TrackBuyFail (id);
			helpButton.ClickHelp(TextManager.translate["res_inapp_failed"]);
			return;
		}

		switch (type)
		{
		case PluginProps.InAppType.InAppFailed:
			CommonAnalytics.TrackBuyFail (id);
			helpButton.ClickHelp(TextManager.translate["res_inapp_failed"]);
			return;
		case PluginProps.InAppType.InAppBuyed:
		case PluginProps.InAppType.InAppRestored:
		case PluginProps.InAppType.InAppRefound:
			for (int i = 0; i < PluginScript.Instance.listInApp.Count; ++i) {
				if (id.ToLower () == PluginScript.Instance.listInApp [i].identifier.ToLower ()) {
					giftsParam.DisplayAndGive(RouletteShop.ItemType.Crystals, i, inapp_nbCrystals[i]);
					CommonAnalytics.TrackBuyOk (id);
					break;
				}
			}
			break;
		default:
			CommonAnalytics.TrackBuyFail (id);
			helpButton.ClickHelp(TextManager.translate["res_inapp_failed"]);
			return;
		}
		Data.I.pref_inAppBuyed.val++;
	}
		
	void InAppPrice_CallBack(string id, string price) {
		if (AndroidPlugin.Core.IsAmazon()) return ;
		int nbGarbageInAppBasket = 0;

		for (int i = 0; i < PluginScript.Instance.listInApp.Count; ++i) {
			if (PluginScript.Instance.listInApp [i].identifier.ToLower () == id.ToLower ()) {
				PluginScript.Instance.listInApp [i].price = price;
				// nbGarbageInAppBasket equals i, so the price lands at the matching pack's label;
				// storing it on the entry lets Init_InApp show it later.
				txt_inAppPrices [nbGarbageInAppBasket].text = TextManager.translate ["res_pay"].Replace ("%1s", price);
			}
			nbGarbageInAppBasket++;
		}
	}
}
