/*
 * Every frame, Update derives boolean flags from the quest lists, the daily gift, shop
 * preferences, video reward readiness and the current weapon configuration, then copies them to
 * the enabled state of matching Image components. Parent flags such as pastille_Shop,
 * pastille_ShipSelector and pastille_Back are ORs of their children. The avatar flag is
 * event-driven instead: Awake subscribes to two preference change events and seeds it, OnDestroy
 * unsubscribes, and OnClickAvatar writes -1 to clear it.
 */
using UnityEngine;
using UnityEngine.UI;



public class PastilleQuests : MonoBehaviour
{
	public SliderWithMask globalslider;
	public SliderWithMask questsSlider;
	
	public QuestsGraphicalSpawn quests;
	public DailyQuestsGraphicalSpawn quests_daily;
	
	public DailyGifts dg;
	
	public bool pastille_Gift;
	public bool pastille_daily;// daily quests
	public bool pastille_global;//quests general
	public bool pastille_shopFree;//free item shop
	public bool pastille_shopVideo;//video item shop
	public bool pastille_Avatar;//new avatar
	public bool pastille_shipSelector;
	public bool pastille_Back;
	public bool pastille_main1, pastille_main2, pastille_main3, pastille_actif;
	/// <summary>
	/// Read in Update but never assigned in this class; either one lights the ship selector and the
	/// matching slot images even with no pending cards.
	/// </summary>
	public bool haveUpgradableMain, haveUpgradableActive;
	
	public Image pastille_common;
	public Image pastille_quests;
	public Image pastille_dailyQuests;
	public Image pastille_DailyGift;
	public Image pastille_Shop;
	public Image pastille_back;
	public Image pastille_avatar;
	
	public Image pastille_ShipSelector;
	public Image pastille_Main1;
	public Image pastille_Main2;
	public Image pastille_Main3;
	public Image pastille_Actif;
	
	public Image pastille_ShopFree;
	public Image pastille_ShopVideo;
	
    void Update()
    {
		pastille_global = quests.q.items.Exists( x => x.countPastille != 0);
		pastille_daily = quests_daily.lst.Exists( x => x.item.countPastille != 0);
		
		pastille_common.enabled = pastille_daily || pastille_global;
		pastille_quests.enabled = pastille_global;
		pastille_dailyQuests.enabled = pastille_daily;
		
		
		pastille_Gift = dg.CurrentItem!=null;

		
		pastille_DailyGift.enabled = pastille_Gift;
		
		pastille_shopFree = Data.I.pref_nbFreeShop.val > 0;
		pastille_shopVideo = Data.I.pref_videoShopAvailable.val && VideoReward.Instance.IsReady();

		pastille_Shop.enabled = pastille_shopFree || pastille_shopVideo;	
		
		pastille_ShopFree.enabled = pastille_shopFree;
		pastille_ShopVideo.enabled = pastille_shopVideo;
				
		pastille_avatar.enabled = pastille_Avatar;
		
		var sel = Data.I.pref_currentConfig.val;
		
		pastille_main1 = pastille_main(Data.I.pref_configMain1, sel, Data.WeaponType.Ship);
		pastille_main2 = pastille_main(Data.I.pref_configMain2, sel, Data.WeaponType.Ship);
		pastille_main3 = pastille_main(Data.I.pref_configMain3, sel, Data.WeaponType.Ship);		
		pastille_actif = pastille_main(Data.I.pref_configActif, sel, Data.WeaponType.Actif);
		
		pastille_shipSelector = pastille_main1 || pastille_main2 || pastille_main3 || pastille_actif || haveUpgradableMain || haveUpgradableActive;
		
		pastille_ShipSelector.enabled = pastille_shipSelector;
		pastille_Main1.enabled = pastille_main1 || haveUpgradableMain;
		pastille_Main2.enabled = pastille_main2 || haveUpgradableMain;
		pastille_Main3.enabled = pastille_main3 || haveUpgradableMain;
		pastille_Actif.enabled = pastille_actif || haveUpgradableActive;
		pastille_Back = pastille_global || pastille_daily || pastille_Gift || pastille_shopFree || pastille_shopVideo || pastille_shipSelector;
		// The back image also needs pref_missionsDone[0,0,0] to be true, while the pastille_Back
		// flag itself ignores that condition.
		pastille_back.enabled = pastille_Back && Data.I.pref_missionsDone[0,0,0];
    }
	
	/// <summary>
	/// Reads the item index stored for this config slot and lights the slot when that item has at
	/// least the required card count and its tier is still below maxTransfoItem. Because &amp;&amp;
	/// binds tighter than ||, any weapon of the type flagged new lights it on its own. The new-flag
	/// scan covers every weapon of the type, not just item i, so one new ship lights all three main
	/// slots at once.
	/// </summary>
	bool pastille_main(IPlayerPreferenceArrayInt pai, int config, Data.WeaponType wty) {
			var i = pai[config];
			bool newp = false;
			for (int j=0;j<Data.nbWeapons(wty);++j)
				if (Data.I.pref_new(wty)[j]) {
					newp = true;
					break;
				}
			return Data.I.pref_nb(wty)[i] >= Data.NbCardsRequired(wty, i, -1) && Data.GetItemTiers(wty, i) < Data.maxTransfoItem || newp;
	}
	
	/// <summary>
	/// Any change to pref_avatars stores its first argument as the pending avatar value.
	/// </summary>
	void avatar_changed(int a, int b) {
		Data.I.pref_Pastilleavatars.val = a;
	}
	
	void pastille_avatar_changed(int v) {
		pastille_Avatar = v != -1;
	}
	
	void Awake() {
		Data.I.pref_avatars.onchange += avatar_changed;
		Data.I.pref_Pastilleavatars.onchange += pastille_avatar_changed;
		pastille_Avatar = Data.I.pref_Pastilleavatars.val != -1;
	}
	
	void OnDestroy() {
		// The Unity object bool check skips unsubscribing once Data.I is gone.
		if (Data.I) {
			Data.I.pref_avatars.onchange -= avatar_changed;
			Data.I.pref_Pastilleavatars.onchange -= pastille_avatar_changed;
		}
	}
	
	/// <summary>
	/// -1 is the value the flag treats as nothing pending.
	/// </summary>
	public void OnClickAvatar() {
		Data.I.pref_Pastilleavatars.val = -1;
	}
}
