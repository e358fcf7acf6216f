/*
 * Declares the cloud-saved preferences and compares a downloaded byte buffer against the local
 * values. The datas property builds one dictionary by passing each preference from Data.I to A
 * with its array dimensions, and caches it in d. OverrideValues walks a fixed priority list of
 * preferences, reading each from the buffer at the offset recorded under key(pr). It returns at
 * the first preference that differs. register_onchange hooks a callback to coin changes.
 */
using System;
using System.Collections.Generic;
using Cloud;


public class MyCloudBag : Cloud.DataBag {

    /// <summary>
    /// Cache for datas; null until the first read, then filled once and returned on every later
    /// read without being rebuilt.
    /// </summary>
    private Dictionary<string,OverridableData> d;

	public override Dictionary<string,OverridableData> datas {
        get {
            // Built once: counts that Data reports, such as nb_ennemis, are captured at the first
            // read and not refreshed if they change later.
            if(d == null) {
                d = new Dictionary<string,OverridableData>();
                int nb_ennemis = Data.nb_ennemis;

                
                // Fixed sizes used where Data supplies no count: 150 for each rank-related quest
                // array, 3 configuration slots, 25 daily-quest flags and 3 help-item entries.
                int maxRang= 150;
                int maxNbConfigs= 3;
                int max_daily_quests = 25;
                int countHelpBy = 3;
                
                A( d, Data.I.pref_movingMode );
                A( d, Data.I.pref_uiMode );
                A( d, Data.I.pref_nbLaunch );
                A( d, Data.I.pref_inAppBuyed );
                // The integers after each preference are counts from Data or the limits above, and
                // their order differs between preferences. This call passes difficulties then
                // levels, while the nodeath and KillThemAll level-difficulty entries pass levels
                // then difficulties, so each call's order must stay as it is.
                A( d, Data.I.pref_bestScore, Data.nbDifficulties , Data.nbLevels);
                A( d, Data.I.pref_missionsDone, Data.nbDifficulties, Data.nbLevels, Data.nbMissions );
                A( d, Data.I.pref_coins );
                A( d, Data.I.pref_crystals );
                A( d, Data.I.pref_playerExp );
                A( d, Data.I.pref_lastLevel );
                A( d, Data.I.pref_lastWorld );
                A( d, Data.I.pref_lastDifficulty );

                A( d, Data.I.pref_nbShip, Data.nbShips );
                A( d, Data.I.pref_lvShip, Data.nbShips );
                A( d, Data.I.pref_tiersShip, Data.nbShips );
                A( d, Data.I.pref_nbPassif, Data.nbPassifs );
                A( d, Data.I.pref_lvPassif, Data.nbPassifs );
                A( d, Data.I.pref_tiersPassif, Data.nbPassifs );
                A( d, Data.I.pref_nbActif, Data.nbActifs );
                A( d, Data.I.pref_lvActif, Data.nbActifs );
                A( d, Data.I.pref_tiersActif, Data.nbActifs );
                A( d, Data.I.pref_avatars, Data.nbAvatars);
                A( d, Data.I.pref_currentAvatar );
                A( d, Data.I.pref_consommables , Data.nbConso);

                A( d, Data.I.pref_currentConfig );
                A( d, Data.I.pref_configMain1 , maxNbConfigs );
                A( d, Data.I.pref_configMain2 , maxNbConfigs );
                A( d, Data.I.pref_configMain3 , maxNbConfigs );
                A( d, Data.I.pref_configActif , maxNbConfigs );
                A( d, Data.I.pref_configPassif , maxNbConfigs );
                A( d, Data.I.pref_shopRandomSeed );
                A( d, Data.I.pref_lastShopReset );
                A( d, Data.I.pref_videoShopAvailable );
                A( d, Data.I.pref_lastVideoUsed );
                A( d, Data.I.pref_nbFreeShop );
                A( d, Data.I.pref_quests_rang , maxRang);
                A( d, Data.I.pref_quests_daily_picked , maxRang);
                A( d, Data.I.pref_quests_daily_rang , maxRang);
                A( d, Data.I.pref_quests_daily_max_rang , maxRang);
                A( d, Data.I.pref_quests_daily_base_val , maxRang);
                A( d, Data.I.pref_quests_daily_reset_date );
                A( d, Data.I.pref_quests_nodeath );
                A( d, Data.I.pref_quests_death );
                A( d, Data.I.pref_quests_activeWeapons );
                A( d, Data.I.pref_quests_activeWeaponsKind , Data.nbActifs);
                A( d, Data.I.pref_quests_activeWeaponsKind_forDaily , Data.nbActifs);
                A( d, Data.I.pref_quests_total_level_done );
                A( d, Data.I.pref_quests_level_done_by_difficulty , Data.nbDifficulties);
                A( d, Data.I.pref_quests_count_powerup );
                A( d, Data.I.pref_quests_total_killed );
                // nb_ennemis is the first count for both kill tallies and for the per-difficulty
                // kill table.
                A( d, Data.I.pref_quests_killed , nb_ennemis );
                A( d, Data.I.pref_quests_deathByKind , nb_ennemis );
                A( d, Data.I.pref_quests_ntimes_level_done_per_difficulty , Data.nbDifficulties , Data.nbLevels );
                A( d, Data.I.pref_quests_killed_by_difficulty , nb_ennemis , Data.nbDifficulties );
                A( d, Data.I.pref_quests_nodeath_by_level , Data.nbLevels );
                A( d, Data.I.pref_quests_nodeath_by_levelDifficulty , Data.nbLevels , Data.nbDifficulties );
                A( d, Data.I.pref_quests_count_daily_quests );
                A( d, Data.I.pref_quests_KillThemAll );
                A( d, Data.I.pref_quests_KillThemAll_by_Difficulty , Data.nbDifficulties );
                A( d, Data.I.pref_quests_KillThemAll_by_levelDifficulty , Data.nbLevels , Data.nbDifficulties );
                A( d, Data.I.pref_quests_help_item , countHelpBy);
                A( d, Data.I.pref_quests_CountLevelUpCard );
                A( d, Data.I.pref_quests_CountResetShop );
                A( d, Data.I.pref_quests_activeWeaponsKindDifficulty_LevelEnded , Data.nbActifs , Data.nbDifficulties );
                A( d, Data.I.pref_quests_activeWeaponsKindDifficulty_LevelEndedOnce , Data.nbActifs , Data.nbDifficulties );
                A( d, Data.I.pref_quests_usedMainWeapons , Data.nbShips);
                A( d, Data.I.pref_quests_usedMainWeaponsPerDifficulty , Data.nbShips , Data.nbDifficulties);
                A( d, Data.I.pref_quests_CountRouletteShop );
                A( d, Data.I.pref_quests_CountMainWeaponPicked );
                A( d, Data.I.pref_quests_CountActifPicked );
                A( d, Data.I.pref_quests_CountPassifPicked );
                A( d, Data.I.pref_quests_CountMainWeaponLevelUp );
                A( d, Data.I.pref_quests_CountActifLevelUp );
                A( d, Data.I.pref_quests_CountPassifLevelUp );
                A( d, Data.I.pref_quests_CountMainWeaponUpgrade );
                A( d, Data.I.pref_quests_CountActifUpgrade );
                A( d, Data.I.pref_quests_CountPassifUpgrade );
                A( d, Data.I.pref_quests_CountMainWeaponPickedByRarity , Data.nbShips );
                A( d, Data.I.pref_quests_CountActifPickedByRarity , Data.nbActifs );
                A( d, Data.I.pref_quests_CountPassifPickedByRarity , Data.nbPassifs );                
                
                A( d, Data.I.pref_daily_enabled, max_daily_quests );
                A( d, Data.I.pref_last_pick );
                A( d, Data.I.pref_last_day );
                
            }
            // Every caller gets the same dictionary instance, so changes made through it are seen
            // by later reads.
            return d;
        }
    }

    /// <summary>
    /// Lexicographic comparison of cloud against local values in a fixed order: the first
    /// preference that differs decides, true when the cloud value is larger, false when smaller.
    /// Moving a preference between or within the lists changes which difference takes precedence.
    /// </summary>
    public override bool OverrideValues(byte[] cloudData, Dictionary<string,int> offsets, Dictionary<string,int> lengths) {
        
        foreach(PlayerPreference pr in new PlayerPreference[] {
                Data.I.pref_inAppBuyed,
            }) {
            // Reads four bytes at the recorded offset in the platform's byte order; a key(pr)
            // missing from offsets throws KeyNotFoundException, and an offset too near the buffer
            // end makes ToInt32 throw.
            int val = BitConverter.ToInt32(cloudData, offsets[key(pr)]);
            int lhs = pr.val;
            if(val > lhs ) {
                return true;
            } else if( val < lhs ) {
                return false;
            }
        }
        
        // Crystals are checked before coins, and both only after the in-app value compares equal.
        foreach(PlayerPreferenceTransaction pr in new PlayerPreferenceTransaction[] {
                Data.I.pref_crystals,
                Data.I.pref_coins
            }) {
            
            int offset = offsets[key(pr)];
            long val_spent= CloudUtils.GetTransactionSpent(cloudData, offset);
            int val = CloudUtils.GetTransactionVal(cloudData, offset);
            int rhs = pr.val;
            long rhs_spent= pr.spent;
            
            // Each currency is compared by lifetime total (spent plus balance), then on a tie by
            // amount spent. Example: cloud spent 100 with 50 left gives 150, local spent 60 with
            // 80 left gives 140, so true. At 150 against 150, cloud spent 100 beats local spent
            // 90, again true.
            long[] longs1= new long[] {val_spent+val, val_spent,};
            long[] longs2= new long[] {rhs_spent+rhs, rhs_spent,};
            
            for(int i= 0; i < longs1.Length; i++)
                if( longs1[i] > longs2[i] ) {
                    return true;
                } else if( longs1[i] < longs2[i] ) {
                    return false;
                }
        }
        
        // These counters are consulted only when the in-app value and both currencies tie exactly,
        // in the order listed.
        foreach(PlayerPreference pr in new PlayerPreference[] {
                Data.I.pref_playerExp,
                Data.I.pref_quests_CountLevelUpCard,
                Data.I.pref_quests_CountResetShop,
                Data.I.pref_last_pick,
                Data.I.pref_nbFreeShop
            }) {
            
            int val = BitConverter.ToInt32(cloudData, offsets[key(pr)]);
            int lhs = pr.val;
            if(val > lhs ) {
                return true;
            } else if( val < lhs ) {
                return false;
            }
        }

        // Every listed value ties, so the answer is false.
        return false;
    }

	/// <summary>
	/// Only coin changes are hooked; changes to any other preference, crystals included, do not
	/// invoke onchange from here.
	/// </summary>
	public override void register_onchange(Action onchange) {

		Data.I.pref_coins.addOnChange( onchange );

	}


}
