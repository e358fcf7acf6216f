using UnityEngine;

public class SpritesLib : MonoBehaviour {

	static SpritesLib _i = null;

	public static SpritesLib I {
		get {
			if(_i == null) {
				_i = FindObjectOfType<SpritesLib>();
			}
			return _i;
		}
	}

	//Card
	public Sprite[] card_background;
	public Sprite[] card_bord;

	//Avatar
	[System.Serializable]
	public class Avatars {
		public int rarity;
		public Sprite avatar;
	}
	public Avatars[] l_avatars;

	//ActivWeapon
	[System.Serializable]
	public class Transfo {
		public string name;
		public int rarity;
		/// <summary>
		/// Sprites indexed by the tier value passed to GetActif, three slots by default.
		/// </summary>
		public Sprite[] transfo = new Sprite[3];
	}
	public Transfo[] activWeapons;

	//Passif
	public Sprite[] passivWeapons;

	//Money
	public Sprite[] coins;		//ID de coins = index
	public Sprite[] crystals;

	//Consommable
	public Sprite[] consommables;		//ID de consommables = index
	public Sprite token;
	public Sprite exp;
	public Sprite locker;

	public Sprite randomConso;

	public string[] planetsNames;

	public GaugeAnim gaugeAnim;

	void Awake() {
		// Returning right after destroying keeps _i pointing at the instance that registered
		// first.
		if (_i != null && _i != this) {
			Destroy(this);
			Destroy(this.gameObject);
			return;
		}
		_i = this;
		DontDestroyOnLoad(this);
	}

	public Sprite GetCardBG(int ID) {
		return card_background[ID];
	}

	public Sprite GetCardBord(int ID) {
		return card_bord[ID];
	}

	public Sprite GetAvatar(int ID) {
		return l_avatars[ID].avatar;
	}

	public Sprite GetShip(int ID) {
		return GameLib.I.l_weapons[ID].ship;
	}

	/// <summary>
	/// Maps a shop item type to its sprite. Active weapons use their tier from Data, treated as 0
	/// when negative, and any type not listed returns null.
	/// </summary>
	public Sprite Get(RouletteShop.ItemType itemType, int itemID) {
		return itemType == RouletteShop.ItemType.Ship ? GetShip(itemID) :
			   itemType == RouletteShop.ItemType.ActivWeapon ? GetActif(itemID, Data.GetItemTiers(Data.WeaponType.Actif, itemID) < 0 ? 0 : Data.GetItemTiers(Data.WeaponType.Actif, itemID)) :
			   itemType == RouletteShop.ItemType.PassivWeapon ? GetPassif(itemID) : 
			   itemType == RouletteShop.ItemType.Avatar ? GetAvatar(itemID) :
			   itemType == RouletteShop.ItemType.Coins ? GetCoin(itemID) :
			   itemType == RouletteShop.ItemType.Crystals ? GetCrystal(itemID) :
			   itemType == RouletteShop.ItemType.Consommable ? GetConsommable(itemID) :
			   itemType == RouletteShop.ItemType.Token ? GetToken() :
			   itemType == RouletteShop.ItemType.RandomConso ? GetRandomConso() : null ;//sécus
	}

	public Sprite GetActif(int ID, int transfo) {
		return activWeapons[ID].transfo[transfo];
	}

	public Sprite GetPassif(int ID) {
		return passivWeapons[ID];
	}

	public Sprite GetCoin(int ID) {
		return coins[ID];
	}

	public Sprite GetCrystal(int ID) {
		return crystals[ID];
	}

	public Sprite GetConsommable(int ID) {
		return consommables[ID];
	}

	public Sprite GetToken() {
		return token;
	}

	public Sprite GetExp() {
		return exp;
	}

	public Sprite GetRandomConso() {
		return randomConso;
	}

	public Sprite GetLock() {
		return locker;
	}

	public string GetPlanetName(int id) {
		return planetsNames[id];
	}

	public enum ColorFor {
		Card,
		BG, 
		Text
	}

	public Color[] rarityColor;
	public Color[] rarityBGColor;
	public Color[] rarityTextColor;

	/// <summary>
	/// All three arrays are indexed by the same rarity ID; an unknown ColorFor value falls back to
	/// the card colors.
	/// </summary>
	public Color GetRarityColor(int ID, ColorFor colorFor) {
		switch (colorFor) {
		case ColorFor.Card:
			return rarityColor[ID];

		case ColorFor.BG:
			return rarityBGColor[ID];


		case ColorFor.Text:
			return rarityTextColor[ID];

		default:
			return rarityColor[ID];
		}


	}
}
