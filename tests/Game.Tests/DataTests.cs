using System;
using System.IO;
using UnityEngine;
using Xunit;
using WT = Data.WeaponType;

/// <summary>A fresh engine with its own empty prefs file (and no user pause left by another test).</summary>
static class TestWorld {
    public static string Fresh() {
        Engine.Reset();
        PapierAMusique.truePause = false;
        string path = Path.GetTempFileName();
        PlayerPrefs.FilePath = path;
        PlayerPrefs.DeleteAll();
        return path;
    }

    /// <summary>Quits the game and starts it again on the same saves: a new Data reads the file.</summary>
    public static void Restart(string path) {
        Engine.Reset();
        PlayerPrefs.FilePath = path;
    }
}

public class DataTests {
    [Fact]
    public void Progression_rules_price_levels_cards_and_rarity() {
        TestWorld.Fresh();
        // Cards to evolve double with the tier; -1 means the owned tier.
        Assert.Equal(5, Data.NbCardsRequired(WT.Ship, 1));
        Data.I.pref_tiersShip[1] = 1;
        Assert.Equal(10, Data.NbCardsRequired(WT.Ship, 1));
        Assert.Equal(20, Data.NbCardsRequired(WT.Ship, 1, 2));
        Assert.True(Data.GetItemTiers(WT.Ship, 3) < 0); // ship 3 is not owned at the start

        // Coins for the next level grow with the level and the rarity.
        Assert.Equal(100, Data.NbCoinsRequired(WT.Ship, 1));
        Data.I.pref_lvShip[1] = 4;
        Assert.Equal(400, Data.NbCoinsRequired(WT.Ship, 1));
        Assert.Equal(300, Data.NbCoinsRequired(WT.Ship, 3)); // epic ship, level 1
        Assert.Equal(200, Data.NbCoinsRequired(WT.Passif, 1)); // rare passive

        // Player level from the total xp, and the xp within the level.
        Assert.Equal(1, Data.GetPlayerLevel(0));
        Assert.Equal(1, Data.GetPlayerLevel(Data.XpPerPlayerLevel - 1));
        Assert.Equal(3, Data.GetPlayerLevel(2 * Data.XpPerPlayerLevel + 1));
        Assert.Equal(1, Data.GetCurrentXp(2 * Data.XpPerPlayerLevel + 1));
        int seen = 0;
        Data.I.playerLevel.addObserver(l => seen = l);
        Data.I.pref_playerExp.val = 3 * Data.XpPerPlayerLevel;
        Assert.Equal(4, seen);

        // Rarity of rewards: items by their table, currencies by amount.
        Assert.Equal(2, Data.getRarity(RouletteShop.ItemType.Ship, 3, 1));
        Assert.Equal(0, Data.getRarity(RouletteShop.ItemType.Coins, 0, 999));
        Assert.Equal(1, Data.getRarity(RouletteShop.ItemType.Coins, 0, 1000));
        Assert.Equal(2, Data.getRarity(RouletteShop.ItemType.Exp, 0, 5000));
        Assert.Equal(1, Data.getRarity(RouletteShop.ItemType.Crystals, 0, 20));
    }

    [Fact]
    public void AddWeapon_owns_a_new_item_and_keeps_adding_cards_past_the_max_tier() {
        TestWorld.Fresh();
        Data.AddWeapon(WT.Ship, 3, 3);
        Assert.Equal(0, Data.GetItemTiers(WT.Ship, 3));
        Assert.True(Data.I.pref_new(WT.Ship)[3]);
        Assert.Equal(3, Data.I.pref_nb(WT.Ship)[3]);

        Data.I.pref_tiersActif[0] = Data.maxTransfoItem;
        Data.AddWeapon(WT.Actif, 0, 4);
        Assert.Equal(Data.maxTransfoItem, Data.GetItemTiers(WT.Actif, 0));
        Assert.False(Data.I.pref_new(WT.Actif)[0]);
        Assert.Equal(5, Data.I.pref_nb(WT.Actif)[0]);
    }

    [Fact]
    public void A_preference_keeps_its_value_across_a_restart_and_raises_onchange() {
        string prefs = TestWorld.Fresh();
        int changes = 0, last = -1;
        Data.I.pref_coins.onchange += v => { changes++; last = v; };
        Data.I.pref_coins.val = 300; // 500 at the start: 200 spent
        Data.I.pref_coins.val = 300; // no change, no event
        Assert.Equal(1, changes);
        Assert.Equal(300, last);
        int diff = -1;
        Data.I.pref_missionsDone.onchange += (a, l, m, v) => diff = a;
        Data.I.pref_missionsDone[2, 4, 1] = true;
        Assert.Equal(2, diff);
        Data.I.pref_bestScore[1, 5] = 1234;
        Data.I.pref_uiMode.val = Data.ConfigUIMode.Droite;
        DateTime when = new DateTime(2020, 5, 17, 8, 30, 0);
        Data.I.pref_quests_daily_reset_date.val = when;

        TestWorld.Restart(prefs);
        Data d = Data.I;
        Assert.Equal(300, d.pref_coins.val);
        Assert.Equal(200, d.pref_coins.spent);
        Assert.True(d.pref_missionsDone[2, 4, 1]);
        Assert.False(d.pref_missionsDone[2, 4, 0]);
        Assert.Equal(1234, d.pref_bestScore[1, 5]);
        Assert.Equal(Data.ConfigUIMode.Droite, d.pref_uiMode.val);
        Assert.Equal(when, d.pref_quests_daily_reset_date.val);
    }

    /// <summary>
    /// Device A saves to the cloud file; device B, with its own saves, then registers the same file.
    /// True when A's copy replaced B's (seen through a marker pref that only differs).
    /// </summary>
    static bool CloudWins(Action<Data> cloud, Action<Data> local) {
        string cloudFile = Path.GetTempFileName();
        File.Delete(cloudFile);
        TestWorld.Fresh();
        cloud(Data.I);
        Data.I.pref_currentAvatar.val = 1;
        Cloud.CloudSave.Register(new MyCloudBag(), cloudFile);

        TestWorld.Fresh();
        local(Data.I);
        Data.I.pref_currentAvatar.val = 2;
        Cloud.CloudSave.Register(new MyCloudBag(), cloudFile);
        return Data.I.pref_currentAvatar.val == 1;
    }

    [Fact]
    public void Cloud_conflict_goes_by_purchases_then_total_currency_then_xp() {
        // A purchase wins over any progress.
        Assert.True(CloudWins(d => d.pref_inAppBuyed.val = 1, d => { d.pref_coins.val = 90000; d.pref_playerExp.val = 9000; }));
        Assert.False(CloudWins(d => d.pref_coins.val = 90000, d => d.pref_inAppBuyed.val = 1));
        // Crystals earned in total (spent + held) beat crystals held: 100 spent + 50 against 0 + 120.
        Assert.True(CloudWins(d => { d.pref_crystals.val = 150; d.pref_crystals.val = 50; }, d => d.pref_crystals.val = 120));
        // Same total earned (500): more spent wins.
        Assert.True(CloudWins(d => d.pref_coins.val = 0, d => { }));
        // Same currencies: xp decides, then the counters.
        Assert.False(CloudWins(d => d.pref_playerExp.val = 10, d => d.pref_playerExp.val = 20));
        Assert.True(CloudWins(d => d.pref_nbFreeShop.val = 1, d => { }));
        // Nothing differs: the local copy stays.
        Assert.False(CloudWins(d => { }, d => { }));

        // The winner's values are taken as a whole; a coin change saves the cloud copy again.
        string cloudFile = Path.GetTempFileName();
        File.Delete(cloudFile);
        TestWorld.Fresh();
        Data.I.pref_inAppBuyed.val = 1;
        Data.I.pref_bestScore[0, 2] = 77;
        Cloud.CloudSave.Register(new MyCloudBag(), cloudFile);
        Data.I.pref_coins.val = 1500;
        TestWorld.Fresh();
        Cloud.CloudSave.Register(new MyCloudBag(), cloudFile);
        Assert.Equal(77, Data.I.pref_bestScore[0, 2]);
        Assert.Equal(1500, Data.I.pref_coins.val);
    }

    [Fact]
    public void SelectIntObservable_reads_the_first_set_field_and_writes_every_one() {
        TestWorld.Fresh();
        var s = new SelectIntObservable();
        Assert.Equal(0, s.value); // nothing bound

        s.pp_int.member = "pref_playerExp";
        s.value = 1200;
        Assert.Equal(1200, Data.I.pref_playerExp.val);
        s.pp_int.member = "";

        s.pp_intObs.member = "playerLevel";
        Assert.Equal(3, s.value);
        Assert.Throws<NotImplementedException>(() => s.value = 1);
        s.pp_intObs.member = "";

        s.pp_tr.member = "pref_coins";
        s.value = 200;
        Assert.Equal(200, Data.I.pref_coins.val);
        Assert.Equal(300, Data.I.pref_coins.spent);
        s.pp_tr.member = "";

        s.pp_array2DInt.member = "pref_bestScore";
        s.indice1 = 2; s.indice2 = 3;
        s.value = 55;
        Assert.Equal(55, Data.I.pref_bestScore[2, 3]);
        s.pp_array2DInt.member = "";

        // An int[] element, and a QuestsRecompenses reward through the same picker.
        s.pp_arrayInt.member = "pref_nbShip";
        s.indice1 = 2;
        int heard = -1;
        s.AddOnChange(v => heard = v);
        Data.I.pref_nbShip[1] = 9; // another index: not heard
        Assert.Equal(-1, heard);
        s.value = 6;
        Assert.Equal(6, Data.I.pref_nbShip[2]);
        Assert.Equal(6, heard);
        s.pp_arrayInt.member = "Coins";
        Assert.Equal(200, s.value);

        // Two fields set: the getter reads the first, the setter writes both.
        s.pp_arrayInt.member = "pref_nbShip";
        s.pp_int.member = "pref_lastLevel";
        Data.I.pref_lastLevel.val = 4;
        Assert.Equal(4, s.value);
        s.value = 8;
        Assert.Equal(8, Data.I.pref_lastLevel.val);
        Assert.Equal(8, Data.I.pref_nbShip[2]);
    }
}
