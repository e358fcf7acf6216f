/*
 * Shows a reward popup for one item and can also grant it. Display fills itemConfig and activates
 * pan_popupGift. UpdateState, run from OnEnable, sets the type and name labels, reuses one
 * ShopItem preview, and chooses between newItem, the conversion text and the card gauge. In give
 * mode it also starts a 0.75 s coroutine that calls AddReward. Items already fully obtained become
 * a coin amount held in nbCoinsConvert, which is credited only when ClosePopup or ForceClosePopup
 * closes the popup.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;
using UnityEngine.UI;

public class PopupReward : MonoBehaviour
{
	#region members

	//RESSOURCES 
	[SerializeField] private RouletteShop.ItemConfig itemConfig;
	[SerializeField] private RectTransform giftHolder;
	public Slider gauge;
	[SerializeField] private Image img_halo, img_bgGauge, img_progressGauge;
	public Text txt_gaugeProgress;
	public GameObject newItem;

	[SerializeField] private GameObject convertHolder;
	[SerializeField] private Text txt_convert;

	public Text txt_giftType;
	public Text txt_giftName;

	/// <summary>
	/// True applies the reward after the delay; false only previews it.
	/// </summary>
	[SerializeField] private bool giveReward = true;

	private int nbCoinsConvert;
	/// <summary>
	/// Advanced mode shows newItem, the conversion and the gauge as give mode does, but grants
	/// nothing; _forceNew overrides the already-obtained check.
	/// </summary>
	private bool _advanced;
	private bool _forceNew;

	[SerializeField] private GameObject pan_popupGift;
	private ShopItem si;
	public ShopItem prefab_shopItem;

	/// <summary>
	/// Kept so ForceClosePopup can stop the pending grant and ClosePopup can refuse to close while
	/// it is pending.
	/// </summary>
	private IEnumerator animDelay;//coroutine which anim with delay the reward
	#endregion

	void OnEnable(){
		UpdateState ();
	}

	/// <summary>
	/// Displays the reward without giving it, in simple display mode.
	/// </summary>
	/// <param name="type">Gift type.</param>
	/// <param name="id">Gift ID.</param>
	/// <param name="itemAmount">Gift amount.</param>
	public void JustDisplay(RouletteShop.ItemType type, int id, int itemAmount) {
		Display (false, false, type, id, itemAmount);
	}
	
	public void JustDisplayAdvanced(RouletteShop.ItemType type, int id, int itemAmount, bool isNew) {
		Display (false, true, type, id, itemAmount, isNew);
	}

	/// <summary>
	/// Along the way of this class, giveReward will be enabled and display mode simple.
	/// </summary>
	/// <param name="type">Gift type.</param>
	/// <param name="id">Gift ID.</param>
	/// <param name="itemAmount">Gift amount.</param>
	public void DisplayAndGive(RouletteShop.ItemType type, int id, int itemAmount) {
		Display(true, false, type, id, itemAmount);
	}

	private void Display(bool give, bool advanced, RouletteShop.ItemType type, int id, int itemAmount, bool forceNew = false) {
		giveReward = give;
		_advanced = advanced;
		_forceNew = forceNew;
		// A random consumable is resolved to a concrete one before rarity is computed; the int
		// Range excludes its upper bound, so id runs from 0 to nbConso - 1.
		if (type == RouletteShop.ItemType.RandomConso) {
			type = RouletteShop.ItemType.Consommable;
			id = UnityEngine.Random.Range (0,Data.nbConso);
		}

		itemConfig.itemType = type;
		itemConfig.itemID = id;
		itemConfig.itemRarity = Data.getRarity (type, id, itemAmount);
		itemConfig.itemAmount = itemAmount;

		pan_popupGift.gameObject.SetActive (true);
	}

	void UpdateState() {
		// An unset type logs an error and leaves every widget as it was.
		if (itemConfig.itemType == RouletteShop.ItemType.None) {
			Debug.LogError("Reward Type = NONE");
			return;
		}

		// Display type (shown again here, since the simple display of a weapon card hides it)
		txt_giftType.gameObject.SetActive (true);
		if (itemConfig.itemType == RouletteShop.ItemType.Ship) {
			txt_giftType.text = TextManager.translate ["res_main_weapon"];
		} else if (itemConfig.itemType == RouletteShop.ItemType.ActivWeapon) {
			txt_giftType.text = TextManager.translate ["res_active_weapon"];
		} else if (itemConfig.itemType == RouletteShop.ItemType.PassivWeapon) {
			txt_giftType.text = TextManager.translate ["res_passive_weapon"];
		} else if (itemConfig.itemType == RouletteShop.ItemType.Avatar) {
			txt_giftType.text = TextManager.translate ["res_avatar"];
		} else if (itemConfig.itemType == RouletteShop.ItemType.Crystals) {
			txt_giftType.text = TextManager.translate ["res_crystals"];
		} else if (itemConfig.itemType == RouletteShop.ItemType.Exp) {
			txt_giftType.text = TextManager.translate ["res_experience"];
		} else if (itemConfig.itemType == RouletteShop.ItemType.Coins) {
			txt_giftType.text = TextManager.translate ["res_coins"];
		} else if (itemConfig.itemType == RouletteShop.ItemType.Consommable) {
			txt_giftType.text = TextManager.translate ["res_boosters"];
		} else if (itemConfig.itemType == RouletteShop.ItemType.Token) {
			txt_giftType.text = TextManager.translate ["res_token"];
		}
		// END Display type
		
		// Prefab
		if (si == null) {
			// The preview card is instantiated once and reused for every later display.
			si = Instantiate(prefab_shopItem, Vector3.zero, Quaternion.identity);
			
			si.GetComponent<AspectRatioFitter>().enabled = false;
			
			si.transform.SetParent(giftHolder);
			
			si.transform.localScale = Vector3.one;
			si.transform.localPosition = Vector3.zero;
			
			// Resize si for prefab shop card
			var sirt = si.GetComponent<RectTransform>();
			
			// Full-stretch anchors with zero offsets make the card fill giftHolder exactly.
			sirt.anchorMin = Vector2.zero;
			sirt.anchorMax = Vector2.one;
			
			sirt.offsetMin = sirt.offsetMax = Vector2.zero;
			
			var si_bgrt = si.card_BG.rectTransform;
			
			si_bgrt.offsetMin = si_bgrt.offsetMax = Vector2.zero;

			si_bgrt.localPosition = Vector3.zero;
		}
		
		si.isPrevisu = true;
		
		si.forceWidth (giftHolder.rect.size.x);
		
		si.UpdateState (itemConfig, false);
		
		si.gameObject.SetActive (true);
		// END Prefab

		
		switch (itemConfig.itemType) {
		case RouletteShop.ItemType.Ship:
		case RouletteShop.ItemType.ActivWeapon:
		case RouletteShop.ItemType.PassivWeapon:
		case RouletteShop.ItemType.Avatar:
		{
			bool isAvatar = (itemConfig.itemType == RouletteShop.ItemType.Avatar);

			gauge.gameObject.SetActive( ! isAvatar);
			
			var ty = itemConfig.dataty;
			
			if( ! isAvatar)
			{
				txt_giftName.gameObject.SetActive( true);
				
				txt_giftName.text = Data.GetCardName( ty, itemConfig.itemID);
			}
			else
			{
				txt_giftName.gameObject.SetActive( false);
			}
			
			
			
			// When granting or in advanced mode, a card already at max tier or an owned avatar
			// shows the coin conversion instead of newItem and the gauge, unless forced new.
			if( (giveReward || _advanced) && AlreadyObtain( itemConfig.itemType, itemConfig.itemID) && !_forceNew)
			{
				newItem.SetActive( false);
				
				convertHolder.SetActive( true);
				
				gauge.gameObject.SetActive( false);
			}
			else
			{
				if( isAvatar)
				{
					newItem.SetActive( true);
				}
				else if( giveReward || _advanced)
				{
					// A negative tier shows newItem.
					if( Data.GetItemTiers( ty, itemConfig.itemID) < 0 || _forceNew) {
						newItem.SetActive( true);
					}
					else
					{
						newItem.SetActive( false);
					}
					
					// The gauge starts from the current card count and advances by itemAmount;
					// giveReward is passed through.
					Data.I.Lib.gaugeAnim.IncrementGauge( gauge, txt_gaugeProgress, ty, itemConfig.itemID, Data.I.pref_nb( ty)[itemConfig.itemID], itemConfig.itemAmount, giveReward, 1);
				}
				else
				{
					// A plain JustDisplay of a card hides the name, type and gauge, leaving only
					// the preview card.
					newItem.SetActive( false);
					
					txt_giftName.gameObject.SetActive( false);
					
					txt_giftType.gameObject.SetActive( false);
					
					gauge.gameObject.SetActive( false);
				}
				
				convertHolder.SetActive( false);
			}
		}
			break;
			
		case RouletteShop.ItemType.Crystals:
		case RouletteShop.ItemType.Coins:
		case RouletteShop.ItemType.Consommable:
		case RouletteShop.ItemType.Exp:
		case RouletteShop.ItemType.Token:
		{
			if( itemConfig.itemType == RouletteShop.ItemType.Consommable)
			{
				txt_giftName.gameObject.SetActive( true);
				
				// Any consumable id other than IMMEDIATE or SHIELD is labelled as the rotating
				// shield.
				txt_giftName.text = itemConfig.itemID == Skill.IMMEDIATE ? TextManager.translate ["res_more_active"] :
										( itemConfig.itemID == Skill.SHIELD ? TextManager.translate ["res_shield"] :
										TextManager.translate ["res_rotating_shield"]);
			}
			else
			{
				txt_giftName.gameObject.SetActive( false);
			}
			
			convertHolder.SetActive( false);
			
			newItem.SetActive( false);
			
			gauge.gameObject.SetActive( false);
		}
			break;
			
		default:
			break;
		}
		
		// Cleared on every rebuild; only AddReward converting this item sets it again.
		nbCoinsConvert = 0;
		
		if( giveReward)
		{
			StartCoroutine( animDelay = DelayBeforeReward());
		}
	}

	/// <summary>
	/// The grant happens 0.75 s after the popup is shown, then animDelay is cleared so closing is
	/// allowed again.
	/// </summary>
	IEnumerator DelayBeforeReward(){
		yield return new WaitForSeconds (.75f);
		
		AddReward ();
		animDelay = null;
	}

	/// <summary>
	/// Weapon cards count as obtained at tier maxTransfoItem or above, and avatars at one or more
	/// owned; every other type returns false, so currencies and consumables are never converted.
	/// </summary>
	public bool AlreadyObtain(RouletteShop.ItemType itemType, int itemID){
		var ty = itemType == RouletteShop.ItemType.Ship ? Data.WeaponType.Ship :
			(itemType == RouletteShop.ItemType.ActivWeapon ? Data.WeaponType.Actif : Data.WeaponType.Passif);

		switch (itemType) {
			case RouletteShop.ItemType.Ship:
			case RouletteShop.ItemType.ActivWeapon:
			case RouletteShop.ItemType.PassivWeapon:
				return Data.GetItemTiers(ty, itemID) >= Data.maxTransfoItem;
			case RouletteShop.ItemType.Avatar:
				return Data.I.pref_avatars[itemID] >= 1;
			default:
				return false;
		}
	}

	/// <summary>
	/// Calcul coins value need for config.
	/// </summary>
	/// <returns>The amout to convert.</returns>
	/// <param name="config">Config.</param>
	public int GetAmoutToConvert(RouletteShop.ItemConfig config) {
		// The result is 100 × rarity percentage × rarity factor × amount. A weapon of rarity 1
		// with amount 3 gives 100 × 50 × 2 × 3 = 30000, and an avatar of rarity 0 gives 100 × 5 ×
		// 1 × 1 = 500. Other types, and rarities above 2, give 0.
		int coins = 100;
		float pourcentRarity = 0;
		float itemFactor = 0;

		switch (config.itemType) {
			case RouletteShop.ItemType.Ship:
			case RouletteShop.ItemType.ActivWeapon:
			case RouletteShop.ItemType.PassivWeapon:
				pourcentRarity = 50;
				break;
			case RouletteShop.ItemType.Avatar:
				pourcentRarity = 5;
				break;
			default:
				break;
		}

		// A rarity of zero or below is looked up again with amount 0.
		if (config.itemRarity <= 0) {
			config.itemRarity = Data.getRarity(config.itemType, config.itemID, 0);
		}

		switch(config.itemRarity) {
			case 2:
				itemFactor = 4;
				break;
			case 1:
				itemFactor = 2;
				break;
			case 0:
				itemFactor = 1;
				break;
		}

		return Mathf.RoundToInt(coins * pourcentRarity * itemFactor * config.itemAmount);
	}

	void ConvertItemToCoins(RouletteShop.ItemConfig config) {
		nbCoinsConvert = GetAmoutToConvert(config);
		
		// The %1s placeholder in the translated text receives the coin amount.
		txt_convert.text = TextManager.translate ["res_convert_into"].Replace ("%1s", nbCoinsConvert.ToString());
	}

	void AddReward() {
		AddRewardWithConfig(itemConfig);
	}

	public void AddRewardWithConfig(RouletteShop.ItemConfig config) {
		// The tracked path is type/id/amount, e.g. PopupGift/Coins/0/50.
		PluginScript.Instance.track ("PopupGift/"+config.itemType.ToString()+"/"+config.itemID+"/"+config.itemAmount);
		if (AlreadyObtain (config.itemType, config.itemID)) {
			ConvertItemToCoins (config);

			// Only avatars stop here. Weapon cards still go through AddWeapon after their coin
			// value is set, and AlreadyObtain is false for every other type.
			if (config.itemType != RouletteShop.ItemType.Ship && config.itemType != RouletteShop.ItemType.ActivWeapon && config.itemType != RouletteShop.ItemType.PassivWeapon)
				return;
		}

		switch (config.itemType) {
			case RouletteShop.ItemType.Ship:
				Data.AddWeapon(Data.WeaponType.Ship, config.itemID, config.itemAmount);
				break;
			case RouletteShop.ItemType.ActivWeapon:
				Data.AddWeapon(Data.WeaponType.Actif, config.itemID, config.itemAmount);
				break;
			case RouletteShop.ItemType.PassivWeapon:
				Data.AddWeapon(Data.WeaponType.Passif, config.itemID, config.itemAmount);
				break;
			case RouletteShop.ItemType.Avatar:
				Data.AddAvatar(config.itemID);
				break;
			case RouletteShop.ItemType.Crystals:
				Data.I.pref_crystals.val += config.itemAmount;
				break;
			case RouletteShop.ItemType.Coins:
				Data.I.pref_coins.val += config.itemAmount;
				break;
			case RouletteShop.ItemType.Consommable:
				Data.AddConsommable(config.itemID, config.itemAmount);
				break;
			case RouletteShop.ItemType.Token:
				// Tokens add to the free-shop count that PastilleQuests reads for its shop flag.
				Data.I.pref_nbFreeShop.val += config.itemAmount;
				break;
			case RouletteShop.ItemType.Exp:
				Data.I.pref_playerExp.val += config.itemAmount;
				break;
		}
	}

	public void ForceClosePopup() {
		// Stopping the pending coroutine means AddReward does not run when this is called within
		// the 0.75 s delay.
		if (animDelay != null) {
			StopCoroutine (animDelay);
			animDelay = null;
		}

		if (Data.I.Lib.gaugeAnim.inAnim) {
			Data.I.Lib.gaugeAnim.StopAnim ();
		}

		if (pan_popupGift) {
			pan_popupGift.SetActive (false);
		}

		// Conversion coins are credited on close rather than when the reward is applied.
		if (nbCoinsConvert > 0)
			Data.I.pref_coins.val += nbCoinsConvert;
	}

	public void ClosePopup() {
		// Closing is ignored while the grant delay or the gauge animation is still running.
		if (animDelay != null || Data.I.Lib.gaugeAnim.inAnim)
			return;
		
		pan_popupGift.SetActive (false);
		if (nbCoinsConvert > 0)
			Data.I.pref_coins.val += nbCoinsConvert;
	}
}
