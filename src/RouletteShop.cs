using System;
using UnityEngine;

/// <summary>
/// The shop's roulette screen, and the reward kinds it deals in.
/// </summary>
public class RouletteShop : MonoBehaviour {
    public enum ItemType {
        None,
        Ship,
        ActivWeapon,
        PassivWeapon,
        Avatar,
        Coins,
        Crystals,
        Exp,
        Consommable,
        Token,
        RandomConso
    }

    /// <summary>
    /// One reward: its kind, id, rarity and amount.
    /// </summary>
    [Serializable]
    public class ItemConfig {
        public ItemType itemType;
        public int itemID;
        public int itemRarity;
        public int itemAmount;

        /// <summary>
        /// The weapon kind of a Ship, ActivWeapon or PassivWeapon reward (Ship for any other kind).
        /// </summary>
        public Data.WeaponType dataty {
            get { return itemType == ItemType.ActivWeapon ? Data.WeaponType.Actif : itemType == ItemType.PassivWeapon ? Data.WeaponType.Passif : Data.WeaponType.Ship; }
        }
    }

    /// <summary>
    /// Whether the roulette is spinning. This build has no spin, so never.
    /// </summary>
    public bool ShopInAnim() {
        return false;
    }

    public static ItemType Convert(Data.WeaponType type) {
        return type == Data.WeaponType.Actif ? ItemType.ActivWeapon : type == Data.WeaponType.Passif ? ItemType.PassivWeapon : ItemType.Ship;
    }
}
