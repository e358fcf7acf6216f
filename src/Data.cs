using System;
using UnityEngine;

/// <summary>
/// The player's saved data, the game's counts and the progression rules. One instance lives
/// across scenes; I finds it, or makes it on a new "Data" object.
/// </summary>
public class Data : MonoBehaviour {

    static Data i_;

    /// <summary>
    /// Searches the scene before creating anything, so a Data placed in a scene wins over a new
    /// object.
    /// </summary>
    public static Data I {
        get {
            if (!i_) {
                i_ = FindObjectOfType<Data>();
                if (!i_) {
                    // Only a Data created here is kept across scene loads; one found in the scene
                    // keeps the lifetime its scene gives it.
                    GameObject go = new GameObject("Data");
                    DontDestroyOnLoad(go);
                    i_ = go.AddComponent<Data>();
                }
            }
            return i_;
        }
    }

    /// <summary>
    /// Selects which per-kind preference arrays and count constant the static helpers use.
    /// </summary>
    public enum WeaponType { Ship, Actif, Passif }
    public enum ConfigUIMode { Gauche, Droite }

    // Ship 2 is the laser ship. Actives are in GlobalWeapons' item order: Molotov, EMP, MegaBomb,
    // MonoLaser, BulletRain, TurtleSpike, BombMissile.
    // At least nbActifs and nbPassifs: MainMenu.Init_ShipSelectorGrid sizes its card pool by the
    // largest count and updates every card as a ship.
    public const int nbShips = 7;
    public const int nbActifs = 7;
    public const int nbPassifs = 3;
    public const int nbAvatars = 6;
    /// <summary>Ammo, shield, rotating shield (Skill ids).</summary>
    public const int nbConso = 3;
    /// <summary>Normal, Hard, Extrem.</summary>
    public const int nbDifficulties = 3;
    /// <summary>
    /// nbLevels is two worlds of levelsPerWorld levels each: 2 × 3 = 6.
    /// </summary>
    public const int levelsPerWorld = 3;
    /// <summary>Two worlds; the last level of each is a boss.</summary>
    public const int nbLevels = 6;
    /// <summary>Finish; no death; 90% kills.</summary>
    public const int nbMissions = 3;
    /// <summary>
    /// Sizes the per-enemy-kind kill and death counters below.
    /// </summary>
    public const int nb_ennemis = 4;
    public const int maxLevelItem = 10;
    /// <summary>Tiers go 0..maxTransfoItem.</summary>
    public const int maxTransfoItem = 2;
    /// <summary>
    /// Shared by GetPlayerLevel and GetCurrentXp, so changing it moves both the player's level and
    /// the xp shown within that level.
    /// </summary>
    public const int XpPerPlayerLevel = 500;

    /// <summary>
    /// Indexed by ship id with one value per ship; 1 is rare and 2 is epic, the same scale
    /// getRarity uses for currencies.
    /// </summary>
    static readonly int[] shipRarity = { 0, 0, 1, 2, 0, 1, 2 };
    /// <summary>
    /// One value per passive, in passive id order.
    /// </summary>
    static readonly int[] passifRarity = { 0, 1, 2 };
    /// <summary>
    /// Passives have no library entry, so GetCardName takes their names from here by id.
    /// </summary>
    static readonly string[] passifNames = { "Probe", "Drone", "Satellite" };

    // Settings
    public PlayerPreferenceEnumMoverDigitMode pref_movingMode = new PlayerPreferenceEnumMoverDigitMode("pref_movingMode");
    public PlayerPreferenceEnumConfigUIMode pref_uiMode = new PlayerPreferenceEnumConfigUIMode("pref_uiMode");
    public PlayerPreferenceFloat pref_sfxVolume = new PlayerPreferenceFloat("pref_sfxVolume", 1f);
    public PlayerPreference pref_nbLaunch = new PlayerPreference("pref_nbLaunch");
    public PlayerPreference pref_inAppBuyed = new PlayerPreference("pref_inAppBuyed");

    // Progress
    public PlayerPreferenceArray2DInt pref_bestScore = new PlayerPreferenceArray2DInt("pref_bestScore", nbDifficulties, nbLevels);
    /// <summary>
    /// Indexed [difficulty, level, mission]; nbMedals reads only mission 0.
    /// </summary>
    public PlayerPreferenceArray3DBool pref_missionsDone = new PlayerPreferenceArray3DBool("pref_missionsDone", nbDifficulties, nbLevels, nbMissions);
    /// <summary>
    /// The second argument is the starting balance: 500 coins here and 100 crystals below.
    /// </summary>
    public PlayerPreferenceTransaction pref_coins = new PlayerPreferenceTransaction("pref_coins", 500);
    public PlayerPreferenceTransaction pref_crystals = new PlayerPreferenceTransaction("pref_crystals", 100);
    /// <summary>
    /// Read through playerLevel, GetPlayerLevel and GetCurrentXp, which derive the level instead of
    /// storing it.
    /// </summary>
    public PlayerPreference pref_playerExp = new PlayerPreference("pref_playerExp");
    public PlayerPreference pref_lastLevel = new PlayerPreference("pref_lastLevel");
    /// <summary>
    /// ConfigIngame.InitBackgrounds takes this value modulo the number of planet backgrounds, so
    /// any world number maps to one of them.
    /// </summary>
    public PlayerPreference pref_lastWorld = new PlayerPreference("pref_lastWorld");
    public PlayerPreference pref_lastDifficulty = new PlayerPreference("pref_lastDifficulty");

    // Items: cards owned, level, tier (negative: not owned), "new" flag. Ships 0-2, active 0 and
    // passive 0 are owned from the start.
    public PlayerPreferenceArrayInt pref_nbShip = new PlayerPreferenceArrayInt("pref_nbShip", nbShips, 0, 1, 1, 1);
    /// <summary>
    /// Every ship starts at level 1, the factor NbCoinsRequired multiplies by.
    /// </summary>
    public PlayerPreferenceArrayInt pref_lvShip = new PlayerPreferenceArrayInt("pref_lvShip", nbShips, 1);
    /// <summary>
    /// Every tier defaults to -1, meaning not owned, and the values after it set ids 0, 1 and 2 to
    /// tier 0; pref_nbShip gives those same three ids one card each.
    /// </summary>
    public PlayerPreferenceArrayInt pref_tiersShip = new PlayerPreferenceArrayInt("pref_tiersShip", nbShips, -1, 0, 0, 0);
    /// <summary>
    /// AddWeapon sets this flag when an item is first owned.
    /// </summary>
    public PlayerPreferenceArrayBool pref_newShip = new PlayerPreferenceArrayBool("pref_newShip", nbShips);
    /// <summary>
    /// Only active 0 starts with a card, just as the tier array places only active 0 at tier 0.
    /// </summary>
    public PlayerPreferenceArrayInt pref_nbActif = new PlayerPreferenceArrayInt("pref_nbActif", nbActifs, 0, 1);
    public PlayerPreferenceArrayInt pref_lvActif = new PlayerPreferenceArrayInt("pref_lvActif", nbActifs, 1);
    public PlayerPreferenceArrayInt pref_tiersActif = new PlayerPreferenceArrayInt("pref_tiersActif", nbActifs, -1, 0);
    public PlayerPreferenceArrayBool pref_newActif = new PlayerPreferenceArrayBool("pref_newActif", nbActifs);
    public PlayerPreferenceArrayInt pref_nbPassif = new PlayerPreferenceArrayInt("pref_nbPassif", nbPassifs, 0, 1);
    public PlayerPreferenceArrayInt pref_lvPassif = new PlayerPreferenceArrayInt("pref_lvPassif", nbPassifs, 1);
    public PlayerPreferenceArrayInt pref_tiersPassif = new PlayerPreferenceArrayInt("pref_tiersPassif", nbPassifs, -1, 0);
    public PlayerPreferenceArrayBool pref_newPassif = new PlayerPreferenceArrayBool("pref_newPassif", nbPassifs);
    /// <summary>Above 0: owned. Avatar 0 is owned from the start.</summary>
    public PlayerPreferenceArrayInt pref_avatars = new PlayerPreferenceArrayInt("pref_avatars", nbAvatars, 0, 1);
    public PlayerPreference pref_currentAvatar = new PlayerPreference("pref_currentAvatar");
    /// <summary>The last avatar obtained and not yet seen, -1 when none.</summary>
    public PlayerPreference pref_Pastilleavatars = new PlayerPreference("pref_Pastilleavatars", -1);
    /// <summary>
    /// AddConsommable adds to these stocks by Skill id.
    /// </summary>
    public PlayerPreferenceArrayInt pref_consommables = new PlayerPreferenceArrayInt("pref_consommables", nbConso);

    // The three loadouts: one ship per main slot, one active, one passive.
    public PlayerPreference pref_currentConfig = new PlayerPreference("pref_currentConfig");
    /// <summary>
    /// Each loadout array holds three entries, one per loadout. The defaults put ships 0, 1 and 2
    /// in main slots 1, 2 and 3, and active 0 and passive 0 in every loadout.
    /// </summary>
    public PlayerPreferenceArrayInt pref_configMain1 = new PlayerPreferenceArrayInt("pref_configMain1", 3, 0);
    public PlayerPreferenceArrayInt pref_configMain2 = new PlayerPreferenceArrayInt("pref_configMain2", 3, 1);
    public PlayerPreferenceArrayInt pref_configMain3 = new PlayerPreferenceArrayInt("pref_configMain3", 3, 2);
    public PlayerPreferenceArrayInt pref_configActif = new PlayerPreferenceArrayInt("pref_configActif", 3, 0);
    public PlayerPreferenceArrayInt pref_configPassif = new PlayerPreferenceArrayInt("pref_configPassif", 3, 0);

    // Shop
    public PlayerPreference pref_shopRandomSeed = new PlayerPreference("pref_shopRandomSeed");
    /// <summary>
    /// DateTime.Today is read when the component is constructed, so an unsaved date defaults to
    /// that day's midnight.
    /// </summary>
    public PlayerPreferenceDateTime pref_lastShopReset = new PlayerPreferenceDateTime("pref_lastShopReset", DateTime.Today);
    public PlayerPreferenceBool pref_videoShopAvailable = new PlayerPreferenceBool("pref_videoShopAvailable");
    public PlayerPreferenceDateTime pref_lastVideoUsed = new PlayerPreferenceDateTime("pref_lastVideoUsed", DateTime.Today);
    /// <summary>Free shop tokens.</summary>
    public PlayerPreference pref_nbFreeShop = new PlayerPreference("pref_nbFreeShop");

    // Daily gifts
    public PlayerPreferenceArrayBool pref_daily_enabled = new PlayerPreferenceArrayBool("pref_daily_enabled", 25);
    /// <summary>The pick index of the last gift claimed, -1 when none.</summary>
    public PlayerPreference pref_last_pick = new PlayerPreference("pref_last_pick", -1);
    /// <summary>The day number (DailyGifts.Today) of the last claim.</summary>
    public PlayerPreference pref_last_day = new PlayerPreference("pref_last_day");

    // Quest engine state and counters
    public PlayerPreferenceArrayInt pref_quests_rang = new PlayerPreferenceArrayInt("pref_quests_rang", 150);
    public PlayerPreferenceArrayInt pref_quests_daily_picked = new PlayerPreferenceArrayInt("pref_quests_daily_picked", 150);
    public PlayerPreferenceArrayInt pref_quests_daily_rang = new PlayerPreferenceArrayInt("pref_quests_daily_rang", 150);
    public PlayerPreferenceArrayInt pref_quests_daily_max_rang = new PlayerPreferenceArrayInt("pref_quests_daily_max_rang", 150);
    public PlayerPreferenceArrayInt pref_quests_daily_base_val = new PlayerPreferenceArrayInt("pref_quests_daily_base_val", 150);
    /// <summary>
    /// DailyQuestsGraphicalSpawn resets the daily quests once the clock passes this date plus 720
    /// minutes, then stores the current time here.
    /// </summary>
    public PlayerPreferenceDateTime pref_quests_daily_reset_date = new PlayerPreferenceDateTime("pref_quests_daily_reset_date", DateTime.Today);
    public PlayerPreference pref_quests_nodeath = new PlayerPreference("pref_quests_nodeath");
    public PlayerPreference pref_quests_death = new PlayerPreference("pref_quests_death");
    public PlayerPreference pref_quests_activeWeapons = new PlayerPreference("pref_quests_activeWeapons");
    public PlayerPreferenceArrayInt pref_quests_activeWeaponsKind = new PlayerPreferenceArrayInt("pref_quests_activeWeaponsKind", nbActifs);
    public PlayerPreferenceArrayInt pref_quests_activeWeaponsKind_forDaily = new PlayerPreferenceArrayInt("pref_quests_activeWeaponsKind_forDaily", nbActifs);
    public PlayerPreference pref_quests_total_level_done = new PlayerPreference("pref_quests_total_level_done");
    public PlayerPreferenceArrayInt pref_quests_level_done_by_difficulty = new PlayerPreferenceArrayInt("pref_quests_level_done_by_difficulty", nbDifficulties);
    public PlayerPreference pref_quests_count_powerup = new PlayerPreference("pref_quests_count_powerup");
    public PlayerPreference pref_quests_total_killed = new PlayerPreference("pref_quests_total_killed");
    public PlayerPreferenceArrayInt pref_quests_killed = new PlayerPreferenceArrayInt("pref_quests_killed", nb_ennemis);
    public PlayerPreferenceArrayInt pref_quests_deathByKind = new PlayerPreferenceArrayInt("pref_quests_deathByKind", nb_ennemis);
    /// <summary>
    /// Indexed [difficulty, level]. The level-by-difficulty arrays below are indexed the other way,
    /// [level, difficulty], and pref_quests_killed_by_difficulty is [enemy kind, difficulty].
    /// </summary>
    public PlayerPreferenceArray2DInt pref_quests_ntimes_level_done_per_difficulty = new PlayerPreferenceArray2DInt("pref_quests_ntimes_level_done_per_difficulty", nbDifficulties, nbLevels);
    public PlayerPreferenceArray2DInt pref_quests_killed_by_difficulty = new PlayerPreferenceArray2DInt("pref_quests_killed_by_difficulty", nb_ennemis, nbDifficulties);
    /// <summary>
    /// Indexed by level only; pref_quests_nodeath_by_levelDifficulty adds the difficulty as a
    /// second index.
    /// </summary>
    public PlayerPreferenceArrayInt pref_quests_nodeath_by_level = new PlayerPreferenceArrayInt("pref_quests_nodeath_by_level", nbLevels);
    public PlayerPreferenceArray2DInt pref_quests_nodeath_by_levelDifficulty = new PlayerPreferenceArray2DInt("pref_quests_nodeath_by_levelDifficulty", nbLevels, nbDifficulties);
    public PlayerPreference pref_quests_count_daily_quests = new PlayerPreference("pref_quests_count_daily_quests");
    public PlayerPreference pref_quests_KillThemAll = new PlayerPreference("pref_quests_KillThemAll");
    public PlayerPreferenceArrayInt pref_quests_KillThemAll_by_Difficulty = new PlayerPreferenceArrayInt("pref_quests_KillThemAll_by_Difficulty", nbDifficulties);
    public PlayerPreferenceArray2DInt pref_quests_KillThemAll_by_levelDifficulty = new PlayerPreferenceArray2DInt("pref_quests_KillThemAll_by_levelDifficulty", nbLevels, nbDifficulties);
    /// <summary>Uses of each help item (Skill ids).</summary>
    public PlayerPreferenceArrayInt pref_quests_help_item = new PlayerPreferenceArrayInt("pref_quests_help_item", nbConso);
    public PlayerPreference pref_quests_CountLevelUpCard = new PlayerPreference("pref_quests_CountLevelUpCard");
    public PlayerPreference pref_quests_CountResetShop = new PlayerPreference("pref_quests_CountResetShop");
    /// <summary>
    /// Both this array and the next are indexed [active id, difficulty].
    /// </summary>
    public PlayerPreferenceArray2DInt pref_quests_activeWeaponsKindDifficulty_LevelEnded = new PlayerPreferenceArray2DInt("pref_quests_activeWeaponsKindDifficulty_LevelEnded", nbActifs, nbDifficulties);
    public PlayerPreferenceArray2DInt pref_quests_activeWeaponsKindDifficulty_LevelEndedOnce = new PlayerPreferenceArray2DInt("pref_quests_activeWeaponsKindDifficulty_LevelEndedOnce", nbActifs, nbDifficulties);
    public PlayerPreferenceArrayInt pref_quests_usedMainWeapons = new PlayerPreferenceArrayInt("pref_quests_usedMainWeapons", nbShips);
    /// <summary>
    /// Indexed [ship id, difficulty].
    /// </summary>
    public PlayerPreferenceArray2DInt pref_quests_usedMainWeaponsPerDifficulty = new PlayerPreferenceArray2DInt("pref_quests_usedMainWeaponsPerDifficulty", nbShips, nbDifficulties);
    public PlayerPreference pref_quests_CountRouletteShop = new PlayerPreference("pref_quests_CountRouletteShop");
    public PlayerPreference pref_quests_CountMainWeaponPicked = new PlayerPreference("pref_quests_CountMainWeaponPicked");
    public PlayerPreference pref_quests_CountActifPicked = new PlayerPreference("pref_quests_CountActifPicked");
    public PlayerPreference pref_quests_CountPassifPicked = new PlayerPreference("pref_quests_CountPassifPicked");
    public PlayerPreference pref_quests_CountMainWeaponLevelUp = new PlayerPreference("pref_quests_CountMainWeaponLevelUp");
    public PlayerPreference pref_quests_CountActifLevelUp = new PlayerPreference("pref_quests_CountActifLevelUp");
    public PlayerPreference pref_quests_CountPassifLevelUp = new PlayerPreference("pref_quests_CountPassifLevelUp");
    public PlayerPreference pref_quests_CountMainWeaponUpgrade = new PlayerPreference("pref_quests_CountMainWeaponUpgrade");
    public PlayerPreference pref_quests_CountActifUpgrade = new PlayerPreference("pref_quests_CountActifUpgrade");
    public PlayerPreference pref_quests_CountPassifUpgrade = new PlayerPreference("pref_quests_CountPassifUpgrade");
    public PlayerPreferenceArrayInt pref_quests_CountMainWeaponPickedByRarity = new PlayerPreferenceArrayInt("pref_quests_CountMainWeaponPickedByRarity", nbShips);
    public PlayerPreferenceArrayInt pref_quests_CountActifPickedByRarity = new PlayerPreferenceArrayInt("pref_quests_CountActifPickedByRarity", nbActifs);
    public PlayerPreferenceArrayInt pref_quests_CountPassifPickedByRarity = new PlayerPreferenceArrayInt("pref_quests_CountPassifPickedByRarity", nbPassifs);

    /// <summary>
    /// Forwards to SpritesLib.I, which supplies the active and avatar rarities and the active
    /// names.
    /// </summary>
    public SpritesLib Lib {
        get { return SpritesLib.I; }
    }

    /// <summary>
    /// Created on the first read of playerLevel and reused after that.
    /// </summary>
    PlayerLevel playerLevel_;

    /// <summary>
    /// The player level, from pref_playerExp.
    /// </summary>
    public IObservable<int> playerLevel {
        // Wraps pref_playerExp once; later reads return the same wrapper, along with any observers
        // it has registered.
        get { return playerLevel_ ?? (playerLevel_ = new PlayerLevel(pref_playerExp)); }
    }

    /// <summary>
    /// Adapts the xp preference to an observable level without storing a second value.
    /// </summary>
    class PlayerLevel : IObservable<int> {
        readonly PlayerPreference xp;

        public PlayerLevel(PlayerPreference xp) {
            this.xp = xp;
        }

        public int Get() {
            // Recomputed from the saved xp at each call: 1250 xp gives 1250 / 500 + 1 = 3.
            return GetPlayerLevel(xp.val);
        }

        public void addObserver(Action<int> observer) {
            // Each xp onchange passes the observer the level of the new value, so two changes
            // inside one level, 510 then 520, both report 2.
            xp.onchange += v => observer(GetPlayerLevel(v));
        }
    }

    /// <summary>Cards owned, by id.</summary>
    public PlayerPreferenceArrayInt pref_nb(WeaponType type) {
        // Any type that is neither Ship nor Actif falls to the passive array; pref_new,
        // pref_tiers, pref_lv and nbWeapons dispatch the same way.
        return type == WeaponType.Ship ? pref_nbShip : type == WeaponType.Actif ? pref_nbActif : pref_nbPassif;
    }

    /// <summary>"New" badges, by id.</summary>
    public PlayerPreferenceArrayBool pref_new(WeaponType type) {
        return type == WeaponType.Ship ? pref_newShip : type == WeaponType.Actif ? pref_newActif : pref_newPassif;
    }

    PlayerPreferenceArrayInt pref_tiers(WeaponType type) {
        return type == WeaponType.Ship ? pref_tiersShip : type == WeaponType.Actif ? pref_tiersActif : pref_tiersPassif;
    }

    PlayerPreferenceArrayInt pref_lv(WeaponType type) {
        return type == WeaponType.Ship ? pref_lvShip : type == WeaponType.Actif ? pref_lvActif : pref_lvPassif;
    }

    /// <summary>
    /// Medals earned: levels finished (mission 0), counted once per difficulty.
    /// </summary>
    public static int nbMedals {
        get {
            // Counts the cells of the 3 × 6 grid whose mission 0 is done, so the result runs from
            // 0 to 18.
            int n = 0;
            for (int d = 0; d < nbDifficulties; d++)
                for (int l = 0; l < nbLevels; l++)
                    if (I.pref_missionsDone[d, l, 0])
                        n++;
            return n;
        }
    }

    public static int nbWeapons(WeaponType type) {
        // Item counts per kind, with the same dispatch as pref_nb.
        return type == WeaponType.Ship ? nbShips : type == WeaponType.Actif ? nbActifs : nbPassifs;
    }

    /// <summary>Owned tier; negative when not owned.</summary>
    public static int GetItemTiers(WeaponType type, int id) {
        return I.pref_tiers(type)[id];
    }

    public static int GetItemLevel(WeaponType type, int id) {
        return I.pref_lv(type)[id];
    }

    /// <summary>
    /// Coins for the next level: 100 per current level, times rarity + 1.
    /// </summary>
    public static int NbCoinsRequired(WeaponType type, int id) {
        // With level 3 and rarity 2: 100 × 3 × (2 + 1) = 900 coins.
        return 100 * GetItemLevel(type, id) * (GetRarity(type, id) + 1);
    }

    /// <summary>
    /// Cards needed to evolve from tier (-1: the owned tier): 5, then 10, then 20.
    /// </summary>
    public static int NbCardsRequired(WeaponType type, int id, int tier = -1) {
        // -1 is also the stored tier of an item not owned, so both cases clamp to tier 0 below.
        if (tier == -1)
            tier = GetItemTiers(type, id);
        // Doubles per tier: 5 << 0 = 5, 5 << 1 = 10, 5 << 2 = 20.
        return 5 << Mathf.Max(tier, 0);
    }

    public static int GetShipRarity(int id) {
        // An id outside the table throws IndexOutOfRangeException; nothing here clamps it.
        return shipRarity[id];
    }

    public static int GetActifRarity(int id) {
        // Actives take their rarity from their library entry, not from a table here.
        return I.Lib.activWeapons[id].rarity;
    }

    public static int GetPassifRarity(int id) {
        return passifRarity[id];
    }

    public static int GetAvatarRarity(int id) {
        // Avatars take their rarity from the library's l_avatars entry, like actives.
        return I.Lib.l_avatars[id].rarity;
    }

    static int GetRarity(WeaponType type, int id) {
        // Private and used by NbCoinsRequired; avatars are reached only through getRarity.
        return type == WeaponType.Ship ? GetShipRarity(id) : type == WeaponType.Actif ? GetActifRarity(id) : GetPassifRarity(id);
    }

    /// <summary>
    /// Rarity of any reward. Currencies go by amount: from 1000 coins or xp, or 20 crystals,
    /// rare; five times that, epic.
    /// </summary>
    public static int getRarity(RouletteShop.ItemType type, int id, int amount) {
        switch (type) {
            case RouletteShop.ItemType.Ship: return GetShipRarity(id);
            case RouletteShop.ItemType.ActivWeapon: return GetActifRarity(id);
            case RouletteShop.ItemType.PassivWeapon: return GetPassifRarity(id);
            case RouletteShop.ItemType.Avatar: return GetAvatarRarity(id);
            case RouletteShop.ItemType.Coins:
            case RouletteShop.ItemType.Exp:
            case RouletteShop.ItemType.Crystals:
                // Crystals count as rare from 20 and epic from 100; coins and xp from 1000 and
                // 5000. For example, 4999 coins gives 1 and 5000 gives 2.
                int rare = type == RouletteShop.ItemType.Crystals ? 20 : 1000;
                return amount >= 5 * rare ? 2 : amount >= rare ? 1 : 0;
            // Any other reward type counts as rarity 0.
            default: return 0;
        }
    }

    public static string GetCardName(WeaponType type, int id) {
        // Ship names come from GameLib, active names from the sprite library, and passive names
        // from passifNames.
        return type == WeaponType.Ship ? GameLib.I.l_weapons[id].name : type == WeaponType.Actif ? I.Lib.activWeapons[id].name : passifNames[id];
    }

    /// <summary>
    /// Adds count cards. An item not owned yet becomes owned at tier 0 and is flagged new.
    /// </summary>
    public static void AddWeapon(WeaponType type, int id, int count) {
        // An owned item keeps its tier and new flag, so adding cards again never resets its
        // evolution; a count of 0 still makes an unowned item owned.
        if (GetItemTiers(type, id) < 0) {
            I.pref_tiers(type)[id] = 0;
            I.pref_new(type)[id] = true;
        }
        I.pref_nb(type)[id] += count;
    }

    public static void AddAvatar(int id) {
        // Sets rather than adds, so obtaining an owned avatar again leaves it at 1.
        I.pref_avatars[id] = 1;
    }

    public static void AddConsommable(int id, int amount) {
        // Adds amount to the saved stock of that help item.
        I.pref_consommables[id] += amount;
    }

    /// <summary>Level 1 from 0 xp, one more every XpPerPlayerLevel.</summary>
    public static int GetPlayerLevel(int xp) {
        // Integer division: 0 and 499 xp give level 1, and 500 gives level 2.
        return xp / XpPerPlayerLevel + 1;
    }

    /// <summary>Xp within the current level.</summary>
    public static int GetCurrentXp(int xp) {
        // With 1250 xp: 1250 % 500 = 250 into level 3.
        return xp % XpPerPlayerLevel;
    }
}
