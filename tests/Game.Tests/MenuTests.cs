/*
 * Drives the app through GamePlayer by object paths, with taps, slides, frame steps, timed waits
 * and text commands. Each test checks the scene through Active, Text and component reads, and
 * checks the saved values in Data.I. Start creates a fresh player. When it is given a save editor,
 * it edits Data first and reloads LevelSelector so that the scene is built from that data. Tests
 * often write to Data.I directly and then call Step, so the UI can refresh before the next assert.
 * Static hooks such as GameLib.I.l_weapons entries and PluginScript.StoreAnswer are set back
 * within the test that changes them.
 */
using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The LevelSelector scene (config screen, weapon selector, menu pages, top bar, level map) and the Loading and Home scenes.</summary>
public class MenuTests {
	/// <summary>A fresh app on the LevelSelector scene; save (if given) edits the player's data before the scene is loaded again.</summary>
	static GamePlayer Start(Action<Data> save = null) {
		// Each call hands GamePlayer its own new temporary file.
		var p = new GamePlayer(Path.GetTempFileName());
		if (save != null) {
			save(Data.I);
			// The scene is loaded again after the edit and stepped twice before any test taps.
			SceneManager.LoadScene("LevelSelector");
			p.Step(2);
		}
		return p;
	}

	/// <summary>The first mission is done: the main UI (bottom bar, home, quit) is shown.</summary>
	static void Veteran(Data d) { d.pref_missionsDone[0, 0, 0] = true; }

	/// <summary>
	/// activeInHierarchy is false when any parent is inactive, so an object inside a closed panel
	/// counts as hidden.
	/// </summary>
	static bool Active(GamePlayer p, string path) { return p.Find(path).activeInHierarchy; }
	static string Text(GamePlayer p, string path) { return p.Get<Text>(path).text; }

	/// <summary>The card of the weapon selector's grid that shows item id.</summary>
	static GameObject GridCard(GamePlayer p, int id) {
		// Inactive cards are searched too. First throws when no card in the grid shows that id.
		return p.Find("ShipSelector/Viewport/Grid").GetComponentsInChildren<SelectCard>(true).First(c => c.itemID == id).gameObject;
	}

	/// <summary>
	/// Null means the popup is closed, which lets tests assert that it was dismissed.
	/// </summary>
	static string HelpText(GamePlayer p) { return Active(p, "Help/Popup") ? Text(p, "Help/Popup/txt") : null; }

	// ---- config screen and weapon selector

	[Fact]
	public void ConfigScreen_ShowsLoadouts_AndUnlocksConfigsWithPlayerLevel() {
		var p = Start();
		// The slot's card is compared by its name, which is built from both its type and its id.
		Assert.Equal(Data.GetCardName(Data.WeaponType.Ship, 1), Data.GetCardName(p.Get<SelectCard>("Slot_Main2/Card").weaponType, p.Get<SelectCard>("Slot_Main2/Card").itemID));
		Assert.Equal("Level 1", Text(p, "TopUI/txt_playerLevel"));
		Assert.True(Active(p, "Lock_Config2") && Active(p, "Lock_Config3"));
		p.Slide("ConfigSlider/slider", 0.5f);
		// At level 1 the second config is locked, so sliding toward it keeps config 0.
		Assert.Equal(0, Data.I.pref_currentConfig.val);
		p.Tap("Lock_Config2/btn_Lock");
		// The help names level 5, where the later steps of this test show that Config2 unlocks.
		Assert.Contains("5", HelpText(p));

		// This xp puts the player at level 5 with 250 xp into it, which the gauge shows as half
		// full.
		Data.I.pref_playerExp.val = 4 * Data.XpPerPlayerLevel + 250;
		p.Step();
		Assert.Equal("Level 5", Text(p, "TopUI/txt_playerLevel"));
		Assert.Equal(0.5f, p.Get<Slider>("TopUI/xpGauge").value, 3);
		Assert.False(Active(p, "Lock_Config2"));
		Assert.True(Active(p, "Lock_Config3"));
		p.Slide("ConfigSlider/slider", 1f);
		Assert.Equal(1, Data.I.pref_currentConfig.val);
		Data.I.pref_configMain1[1] = 2;
		// Sliding away and back reloads the slots from config 1, so the value written directly to
		// pref_configMain1[1] shows up on the card.
		p.Slide("ConfigSlider/slider", 0f);
		p.Slide("ConfigSlider/slider", 0.5f);
		Assert.Equal(2, p.Get<SelectCard>("Slot_Main1/Card").itemID);
	}

	[Fact]
	public void Selector_ListsOwnedShipsFirst_AndEquipsThePickedOneInTheTappedSlot() {
		// Ship 5 and active item 3 are owned before the scene loads.
		var p = Start(d => { Data.AddWeapon(Data.WeaponType.Ship, 5, 1); Data.AddWeapon(Data.WeaponType.Actif, 3, 1); });
		Assert.True(Data.I.pref_newShip[5]);
		p.Tap("Slot_Active/Card");
		// The grid opened from the active slot equips into pref_configActif.
		p.Tap(GridCard(p, 3));
		Assert.Equal(3, Data.I.pref_configActif[0]);
		p.Tap("ShipSelector/btn_Back");
		p.Wait(0.5f);
		Assert.Equal(3, p.Get<SelectCard>("Slot_Active/Card").itemID);

		p.Tap("Slot_Main2/Card");
		Assert.True(Active(p, "ShipSelector"));
		Assert.False(Active(p, "Configs"));
		var shown = p.Find("ShipSelector/Viewport/Grid").GetComponentsInChildren<SelectCard>().Select(c => c.itemID).ToArray();
		// Owned ships come first, with ids 0, 1, 2 and the new 5, followed by the others in id
		// order.
		Assert.Equal(new[] { 0, 1, 2, 5, 3, 4, 6 }, shown);
		// Opening the selector clears the new flag of ship 5.
		Assert.False(Data.I.pref_newShip[5]);
		Assert.Equal(Data.GetCardName(Data.WeaponType.Ship, 1), Text(p, "ShipSelector/txt_weaponName"));

		p.Tap(GridCard(p, 5));
		// Only the tapped slot changes, and the in-use icon moves from ship 1 to ship 5.
		Assert.Equal(5, Data.I.pref_configMain2[0]);
		Assert.Equal(0, Data.I.pref_configMain1[0]);
		Assert.True(GridCard(p, 5).GetComponent<SelectCard>().icn_used_ship.activeSelf);
		Assert.False(GridCard(p, 1).GetComponent<SelectCard>().icn_used_ship.activeSelf);
		p.Tap("ShipSelector/btn_Back");
		p.Wait(0.5f);
		Assert.True(Active(p, "Configs"));
		var slot = p.Get<SelectCard>("Slot_Main2/Card");
		Assert.Equal(5, slot.itemID);
		// After a second, the slot's live icon shows weapon 5 and has drawn bullets.
		p.Wait(1f);
		Assert.Equal(5, slot.weaponIcon.weaponIndex);
		Assert.True(slot.weaponIcon.GetComponentsInChildren<Bullets>().Sum(b => b.count) > 0);
	}

	[Fact]
	public void LevelUp_PaysCoins_OrExplainsTheRefusal() {
		var p = Start();
		p.Tap("Slot_Main2/Card");
		// The price for ship 1 at level 1 is 100 coins, so the 500 starting coins drop to 400. At
		// level 2 the price is 200.
		Assert.Equal("100", Text(p, "ShipSelector/txt_lvUpPrice"));
		p.Tap("ShipSelector/btn_LevelUp");
		Assert.Equal(400, Data.I.pref_coins.val);
		Assert.Equal(2, Data.I.pref_lvShip[1]);
		Assert.Equal(1, Data.I.pref_quests_CountLevelUpCard.val);
		Assert.Equal("200", Text(p, "ShipSelector/txt_lvUpPrice"));

		// 150 coins are fewer than the 200-coin price, so the level stays at 2 and the help names
		// coins.
		Data.I.pref_coins.val = 150;
		p.Step();
		p.Tap("ShipSelector/btn_LevelUp");
		Assert.Equal(2, Data.I.pref_lvShip[1]);
		Assert.Contains("coins", HelpText(p));
	}

	[Fact]
	public void Evolve_SpendsCards_RaisesTheTier_AndShowsTheCard() {
		var p = Start(d => Data.AddWeapon(Data.WeaponType.Ship, 1, 4));
		p.Tap("Slot_Main2/Card");
		// With the cards added, one upgrade raises tier 0 to 1. The shown card lights its star at
		// index 1.
		p.Tap("ShipSelector/btn_Upgrade");
		Assert.Equal(1, Data.I.pref_tiersShip[1]);
		Assert.Equal(1, Data.I.pref_nbShip[1]);
		Assert.True(Active(p, "MainMenu/PopupGift"));
		Assert.Equal(Data.GetCardName(Data.WeaponType.Ship, 1), Text(p, "PopupGift/txt_giftName"));
		Assert.True(p.Get<SelectCard>("CardPos/Card").stars[1].gameObject.activeSelf);
	}

	[Fact]
	public void BuyCards_PaysCrystals_AndAddsTheCards() {
		var p = Start();
		p.Tap("Slot_Main2/Card");
		p.Tap("ShipSelector/btn_Upgrade");
		// Without enough cards, the upgrade opens the buy-cards panel, and pack 2 cannot be
		// bought.
		Assert.True(Active(p, "ShipSelector/BuyCards"));
		Assert.Equal("40", Text(p, "btn_BuyCard0/txt_price"));
		Assert.Equal("x4", Text(p, "btn_BuyCard2/txt_nb"));
		Assert.False(p.Get<AdvancedButton>("btn_BuyCard2").interactable);
		// Pack 1 takes 100 crystals down to 20 and adds 2 cards, so the progress reads 3 of the 5
		// needed.
		p.Tap("ShipSelector/BuyCards/btn_BuyCard1");
		Assert.Equal(20, Data.I.pref_crystals.val);
		Assert.Equal(3, Data.I.pref_nbShip[1]);
		p.Wait(1.5f);
		Assert.Equal("3/5", Text(p, "BuyCards/txt_progress"));
		Assert.Equal("3/5", p.Get<SelectCard>("CardPos/Card").txt_exp.text);
		// Pack 0 costs 40 crystals, but only 20 are left, so it is refused with a crystals hint.
		p.Tap("ShipSelector/BuyCards/btn_BuyCard0");
		Assert.Equal(3, Data.I.pref_nbShip[1]);
		Assert.Contains("crystals", HelpText(p));
	}

	[Fact]
	public void LockedThings_ExplainThemselves() {
		var p = Start();
		p.Tap("Configs/btn_Probe");
		Assert.Contains(TextManager.translate["res_probe"], HelpText(p));
		p.Tap("Help/Popup/btn_Close");
		Assert.Null(HelpText(p));
		p.Tap("Slot_Main1/Card");
		// Ship 6 is locked, so tapping it shows the weapon hint and leaves config slot Main1 on
		// ship 0.
		p.Tap(GridCard(p, 6));
		Assert.Contains(TextManager.translate["res_weapon"], HelpText(p));
		Assert.Equal(0, Data.I.pref_configMain1[0]);
		p.Tap("ShipSelector/btn_HelpLevelUp");
		Assert.Equal(TextManager.translate["res_help_levelup"], HelpText(p));
	}

	[Fact]
	public void WeaponPreviews_DrawTheShotPattern_AndCardsShowDps() {
		var p = Start();
		// The slot's live preview needs about a second of play before its bullets appear.
		p.Wait(1f);
		Assert.True(p.Get<SelectCard>("Slot_Main1/Card").weaponIcon.GetComponentsInChildren<Bullets>().Sum(b => b.count) > 0);
		p.Tap("Slot_Main1/Card");
		Assert.NotEqual("0", Text(p, "ShipSelector/txt_weaponDPS"));
		// The still icon in the grid has its bullets at once, but the live one in the buy-cards
		// preview needs a 2-second wait.
		var still = GridCard(p, 0).GetComponentInChildren<WeaponStaticIcon>();
		Assert.True(still.GetComponentsInChildren<Bullets>().Sum(b => b.count) > 0);
		p.Tap("ShipSelector/btn_Upgrade");
		var live = p.Find("BuyCards/CardPreview").GetComponentInChildren<WeaponIcon>();
		Assert.True(live.isActiveAndEnabled);
		p.Wait(2f);
		Assert.True(live.GetComponentsInChildren<Bullets>().Sum(b => b.count) > 0);
	}

	[Fact]
	public void WeaponPreviews_ShowASecondLaser_StopOnAPatternThatNeverShows_AndKeepALooseLaserIdle() {
		var p = Start();
		p.Tap("Slot_Main1/Card");
		SelectCard card = GridCard(p, Content.LaserShip).GetComponent<SelectCard>();
		GameObject laser = GameLib.I.l_weapons[Content.LaserShip].tiersLaser[0];
		GameLib.WeaponEntry ship3 = GameLib.I.l_weapons[3];
		GameLib.WeaponEntry ship0 = GameLib.I.l_weapons[0];
		// The changed GameLib entries are put back in finally, so the rest of the test sees the
		// originals even when an assert fails.
		try {
			// ship 3 made a second laser ship: the card that showed the first now shows its laser
			GameObject other = UnityEngine.Object.Instantiate(laser, laser.transform.parent);
			other.name = "OtherLaser";
			// Ship 3 becomes a laser ship whose only laser is the copy. Once it is owned at tier
			// 0, UpdateState puts a clone of that copy under laserHolder.
			GameLib.I.l_weapons[3] = new GameLib.WeaponEntry { tiersLaser = { other } };
			Data.I.pref_tiersShip[3] = 0;
			card.UpdateState(Data.WeaponType.Ship, 3);
			Assert.Equal("OtherLaser(Clone)", card.laserHolder.GetChild(0).name);

			// ship 0's shots made empty: the frozen preview gives up instead of waiting for them
			var seqs = UnityEngine.Object.Instantiate(ship0.tiers[0].seqs);
			// The weapon set, its first track and each of its shots are copied, and every copy
			// gets n = 0, so no bullet ever appears and the originals stay as they were.
			seqs.sequences = new[] { UnityEngine.Object.Instantiate(seqs.sequences[0]) };
			seqs.sequences[0].items = seqs.sequences[0].items.Select(i => {
				var shot = (BulletWeaponScriptable)UnityEngine.Object.Instantiate(i);
				shot.n = 0;
				return (BulletWeaponScriptableROOT)shot;
			}).ToArray();
			GameLib.I.l_weapons[0] = new GameLib.WeaponEntry { tiers = { new Player.BulletShotData { seqs = seqs } } };
			WeaponStaticIcon still = GridCard(p, 0).GetComponentInChildren<WeaponStaticIcon>();
			// Task.Wait returns false after 10 s, so a preview that keeps waiting for bullets
			// fails the test instead of blocking it.
			Assert.True(System.Threading.Tasks.Task.Run(() => still.Reset()).Wait(10000));
		} finally {
			GameLib.I.l_weapons[3] = ship3;
			GameLib.I.l_weapons[0] = ship0;
		}

		// a ship laser outside a level has no enemies to cut and waits
		UnityEngine.Object.Instantiate(laser, p.Find("Canvas").transform).SetActive(true);
		p.Step(2);
		Assert.Null(Engine.lastException);
	}

	// ---- pages, home, quit

	[Fact]
	public void MenuPages_Slide_AndHomeAndQuitWork() {
		var p = Start(Veteran);
		Assert.True(Active(p, "MainUI/BotSlider"));
		// Slider value 0 reaches DailyGift and 0.75 reaches Shop, whose first visit also shows the
		// tutorial panel.
		p.Slide("BotSlider/slider", 0f);
		Assert.True(Active(p, "Strip/DailyGift"));
		Assert.False(Active(p, "Strip/Configs"));
		p.Slide("BotSlider/slider", 0.75f);
		Assert.True(Active(p, "Strip/Shop"));
		Assert.True(Active(p, "Tuto/pan_base"));
		p.Tap("MainUI/btn_BackToConfig");
		Assert.True(Active(p, "Strip/Configs"));
		// The back button returns to Configs, which is slider position 2.
		Assert.Equal(2, p.Get<SliderWithMask>("BotSlider").positionID);

		p.Tap("MainUI/btn_Quit");
		Assert.True(Active(p, "MainMenu/Quit"));
		p.Tap("Quit/btn_No");
		Assert.False(Active(p, "MainMenu/Quit"));
		// Answering no closes the popup without asking the application to quit.
		Assert.False(Application.quitRequested);

		p.Tap("MainUI/btn_Home");
		Assert.True(Active(p, "MainMenu/BackToHome"));
		// While the go-home popup is open, the top bar is hidden.
		Assert.False(Active(p, "Canvas/TopUI"));
		p.Tap("BackToHome/btn_GoHome");
		// GoHome goes through Loading and reaches Home within half a second. Play there returns to
		// LevelSelector on Configs, with the level map hidden.
		Assert.Equal("Loading", SceneManager.GetActiveScene().name);
		p.Wait(0.5f);
		Assert.Equal("Home", SceneManager.GetActiveScene().name);
		p.Tap("Canvas/btn_Play");
		p.Wait(0.5f);
		Assert.Equal("LevelSelector", SceneManager.GetActiveScene().name);
		Assert.True(Active(p, "Strip/Configs"));
		Assert.False(Active(p, "LevelSelector/Space"));

		// the bottom banner with a margin of 10 canvas units, on a canvas scaled by 2
		PluginProps.AdsSprite ads = MainMenu.I.scrollMenus.adsSprite;
		// The reference resolution sets the canvas scale used for the banner size.
		ads.canvas.GetComponent<CanvasScaler>().referenceResolution = new Vector2(540, 960);
		float banner = PubInfo.GetPubSize(ads).y;
		ads.margin = 10;
		// The margin adds exactly 10 to the height returned by GetPubSize, to 3 decimal places.
		Assert.Equal(banner + 10, PubInfo.GetPubSize(ads).y, 3);
	}

	[Fact]
	public void Settings_WriteTheSideTheMoveModeAndTheVolume() {
		var p = Start();
		p.Tap("UIMode/btn_Droite");
		Assert.Equal(Data.ConfigUIMode.Droite, Data.I.pref_uiMode.val);
		// The side already chosen has its button disabled, and the other side stays enabled.
		Assert.False(p.Get<Button>("UIMode/btn_Droite").interactable);
		Assert.True(p.Get<Button>("UIMode/btn_Gauche").interactable);
		p.Tap("MoveMode/btn_Absolute");
		Assert.Equal(PlayerMoverDigit.Mode.Absolute, Data.I.pref_movingMode.val);
		p.Slide("Settings/SfxSlider", 0.25f);
		Assert.Equal(0.25f, Data.I.pref_sfxVolume.val);
	}

	// ---- level map

	[Fact]
	public void LevelMap_UnlocksByMissions_AndOpensTheChosenLevel() {
		var p = Start();
		p.Tap("Door/btn_GoToSpace");
		Assert.True(Active(p, "Space/Levels"));
		Assert.False(Active(p, "Canvas/Door"));
		// On a new save only Level1 is open and marked last, and Level3 carries the boss icon. The
		// medal count reads "000".
		Assert.False(Active(p, "Level1/icn_lock"));
		Assert.True(Active(p, "Level1/icn_last"));
		Assert.True(Active(p, "Level2/icn_lock"));
		Assert.True(Active(p, "Level3/icn_boss"));
		Assert.Equal("000", Text(p, "LevelSelectorUI/txt_medals"));

		// With the first mission done, Level2 opens and becomes last, the cursor moves onto it,
		// the dotted path locks at 1, and the medals read "001".
		Data.I.pref_missionsDone[0, 0, 0] = true;
		p.Step();
		Assert.False(Active(p, "Level2/icn_lock"));
		Assert.True(Active(p, "Level2/icn_last"));
		Assert.Equal("Level2", LevelSelector.I.cursor.transform.parent.name);
		Assert.Equal(1, p.Get<pointillés>("Content/Path").lockAt);
		Assert.Equal("001", Text(p, "LevelSelectorUI/txt_medals"));

		// Tapping the locked Level3 opens nothing.
		p.Tap("Content/Level3");
		Assert.False(Active(p, "LevelSelectorUI/PreLevel"));
		p.Tap("Content/Level2");
		Assert.True(Active(p, "LevelSelectorUI/PreLevel"));
		// The title is the planet name plus the 1-based level number, while pref_lastLevel stores
		// the 0-based index 1.
		Assert.Equal(Data.I.Lib.GetPlanetName(0) + "-2", Text(p, "PreLevel/txt_planetName"));
		Assert.Equal(1, Data.I.pref_lastLevel.val);
		p.Tap("PreLevel/btn_Close");
		Assert.False(Active(p, "LevelSelectorUI/PreLevel"));
		p.Tap("LevelSelectorUI/btn_Back");
		Assert.True(Active(p, "Canvas/Door"));
	}

	[Fact]
	public void Difficulty_UnlocksInOrder_AndShowsItsRewards() {
		var p = Start(d => d.pref_missionsDone[0, 0, 0] = true);
		p.Tap("Door/btn_GoToSpace");
		p.Tap("Content/Level1");
		// With that mission done, Level1 opens on difficulty 1, with Hard open and Extrem locked.
		Assert.Equal(1, Data.I.pref_lastDifficulty.val);
		Assert.False(Active(p, "Difficulties/Lock_Hard"));
		Assert.True(Active(p, "Difficulties/Lock_Extrem"));
		Assert.True(Active(p, "Difficulties/Tab_Hard"));
		p.Tap("Difficulties/btn_Normal");
		// The 0.6 s wait lets the tab change finish before the Normal tab's tick, medal and
		// rewards are read.
		p.Wait(0.6f);
		Assert.Equal(0, Data.I.pref_lastDifficulty.val);
		Assert.True(Active(p, "Difficulties/Tab_Normal"));
		Assert.True(Active(p, "Mission1/tick"));
		Assert.True(Active(p, "Medal_Normal/medal"));
		var reward = GameLib.I.GetLevelRewards(0, 0, 0, 0);
		// The first reward shown has the item type from GetLevelRewards for level 0 at difficulty
		// 0.
		Assert.Equal(reward.itemType, p.Get<ShopItem>("Difficulties/Reward1").itemConfig.itemType);
		p.Slide("DifficultySlider/slider", 1f);
		p.Wait(0.6f);
		Assert.Equal(1, Data.I.pref_lastDifficulty.val);
		p.Tap("Lock_Extrem/btn_Lock");
		Assert.Equal(TextManager.translate["res_finishDifficulty"], HelpText(p));
	}

	[Fact]
	public void Fight_LoadsTheLevel_AndTheLevelReturnsToTheMap() {
		var p = Start();
		p.Tap("Door/btn_GoToSpace");
		p.Tap("Content/Level1");
		p.Tap("PreLevel/btn_Fight");
		Assert.Equal("Loading", SceneManager.GetActiveScene().name);
		Assert.Equal(LoadingScreen.LoadingTo.LevelSelector, LoadingScreen.comeFrom);
		// The first field of levelInfo, read by reflection, holds the difficulty name.
		Assert.Equal("Normal", GetField(LevelSelector.levelInfo, 0));
		p.Step();
		// One frame into Loading the first ad is shown. It is hidden again once InGame is active.
		Assert.True(PluginScript.Instance.listAds[0].shown);
		p.Wait(0.5f);
		Assert.Equal("InGame", SceneManager.GetActiveScene().name);
		Assert.False(PluginScript.Instance.listAds[0].shown);

		p.Wait(1f);
		// The level starts only after StartPlaying is pressed. Leaving from pause returns to the
		// level map, and comeFrom records InGame.
		p.Press("Menu/StartPlaying");
		p.Wait(2f);
		p.Tap("UIPause/btn_Pause");
		p.Tap("Pause/btn_LevelSelector");
		p.Wait(0.5f);
		Assert.Equal("LevelSelector", SceneManager.GetActiveScene().name);
		Assert.Equal(LoadingScreen.LoadingTo.InGame, LoadingScreen.comeFrom);
		Assert.True(Active(p, "Space/Levels"));
		Assert.False(Active(p, "Strip/Configs"));
	}

	static object GetField(object o, int i) {
		// Reads the i-th instance field of any visibility by reflection, so levelInfo can be
		// checked without naming its field.
		return o.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)[i].GetValue(o);
	}

	[Fact]
	public void PlanetNames_ShowOnlyInTheMiddleBand_AndLockedPlanetsStayPut() {
		var p = Start();
		p.Tap("Door/btn_GoToSpace");
		p.Step();
		// Only the planet in the middle band shows its name. At 0.3 both planets are close enough
		// to show theirs.
		Assert.True(Active(p, "Planet1/PlanetName"));
		Assert.False(Active(p, "Planet2/PlanetName"));
		Assert.Equal(Data.I.Lib.GetPlanetName(0), Text(p, "Planet1/PlanetName/txt"));
		p.Slide("Space/Levels", 1f);
		Assert.False(Active(p, "Planet1/PlanetName"));
		Assert.True(Active(p, "Planet2/PlanetName"));
		p.Slide("Space/Levels", 0.3f);
		Assert.True(Active(p, "Planet1/PlanetName") && Active(p, "Planet2/PlanetName"));
		// Planet2 is locked, so tapping it keeps the scene on LevelSelector.
		p.Tap("Content/Planet2");
		p.Wait(0.5f);
		Assert.Equal("LevelSelector", SceneManager.GetActiveScene().name);
	}

	// ---- top bar

	[Fact]
	public void Avatar_LockedOnesExplain_NewOnesBadge_ChosenOneShows() {
		var p = Start();
		p.Tap("TopUI/btn_Avatar");
		Assert.True(Active(p, "TopUI/AvatarSelector"));
		Func<int, GameObject> avatar = id => TopUI.I.btn_avatars.First(a => a.config.itemID == id).gameObject;
		// Avatar 2 is not owned, so tapping it only explains how to get it.
		p.Tap(avatar(2));
		Assert.Contains(TextManager.translate["res_avatar"], HelpText(p));
		p.Tap("Help/Popup/btn_Close");
		p.Tap("AvatarSelector/btn_Close");

		// Owning a new avatar lights the badge, and opening the selector clears it.
		Data.AddAvatar(2);
		p.Step();
		Assert.True(p.Get<Image>("pastille_avatar").enabled);
		p.Tap("TopUI/btn_Avatar");
		p.Step();
		Assert.False(p.Get<Image>("pastille_avatar").enabled);
		p.Run("tap AvatarSelector/Grid/prefab_avatar(Clone) 1", TextWriter.Null); // owned ones first: avatar 0, then 2
		Assert.Equal(2, Data.I.pref_currentAvatar.val);
		Assert.Equal(Data.I.Lib.GetAvatar(2), p.Get<Image>("TopUI/btn_Avatar").sprite);
		Assert.False(Active(p, "TopUI/AvatarSelector"));
	}

	[Fact]
	public void CoinsForCrystals_AndForAVideo() {
		var p = Start();
		p.Tap("TopUI/btn_BuyCoins");
		// The first offer is 600 coins. More doubles it to 1200 for 2 crystals, taking the
		// starting 100 crystals down to 98.
		Assert.Equal("600", Text(p, "BuyCoins/txt_nbCoins"));
		p.Tap("BuyCoins/btn_More");
		Assert.Equal("1200", Text(p, "BuyCoins/txt_nbCoins"));
		Assert.Equal("2", Text(p, "BuyCoins/txt_nbCrystals"));
		p.Tap("BuyCoins/btn_BuyWithCrystals");
		Assert.Equal(98, Data.I.pref_crystals.val);
		Assert.True(Active(p, "MainMenu/PopupGift"));
		p.Wait(1f);
		p.Tap("PopupGift/btn_Close");
		// The coins are paid when the popup closes: 500 + 1200 = 1700.
		Assert.Equal(1700, Data.I.pref_coins.val);
		Assert.Equal("1700", Text(p, "TopUI/txt_coins"));

		p.Tap("BuyCoins/btn_BuyWithVideo");
		p.Wait(1f);
		// A video adds 2000 coins: 1700 + 2000 = 3700.
		Assert.Equal(3700, Data.I.pref_coins.val);
	}

	[Fact]
	public void CrystalPurchase_RefusedByTheStore_GrantedWhenItSaysBought() {
		var p = Start(Veteran);
		p.Slide("BotSlider/slider", 0.75f);
		p.Tap("Shop/btn_BuyCrystals");
		Assert.Equal("900", Text(p, "btn_Pack1/txt_nb"));
		// The store refuses by default, so the crystals stay at 100, the failure text shows, and
		// no purchase is counted.
		p.Tap("BuyCrystals/btn_Pack1");
		p.Wait(1f);
		Assert.Equal(100, Data.I.pref_crystals.val);
		Assert.Equal(TextManager.translate["res_inapp_failed"], HelpText(p));
		Assert.Equal(0, Data.I.pref_inAppBuyed.val);

		PluginScript.StoreAnswer = PluginProps.InAppType.InAppBuyed;
		p.Tap("BuyCrystals/btn_Pack1");
		p.Wait(1f);
		// With a bought answer, pack 1 adds its 900 crystals to make 1000 and counts one purchase.
		Assert.Equal(1000, Data.I.pref_crystals.val);
		Assert.Equal(1, Data.I.pref_inAppBuyed.val);
		// The store answer is put back so the next test meets a refusing store again.
		PluginScript.StoreAnswer = PluginProps.InAppType.InAppFailed;
	}

	// ---- quests, daily gift, reward popup

	[Fact]
	public void Quests_Claimed_GiveTheReward_AndClearTheBadge() {
		// One card level-up is already counted before the scene loads, which completes the first
		// rank of that quest.
		var p = Start(d => { Veteran(d); d.pref_quests_CountLevelUpCard.val = 1; });
		p.Slide("BotSlider/slider", 0.25f);
		Assert.True(Active(p, "Strip/Quests"));
		Assert.True(Active(p, "Scroll/DailyContent"));
		// A new player's first visit shows the daily quests with their goals.
		QuestsItem daily = p.Find("Scroll/DailyContent").transform.GetChild(0).GetComponent<QuestsItem>();
		Assert.Equal("0 / 1", daily.txtNumber.text);
		Assert.False(daily.completedObject.activeSelf);
		Assert.Null(Engine.lastException);
		Assert.True(p.Get<Image>("Pastilles/pastille_quests").enabled);
		p.Tap("Quests/btn_TabQuests");
		Assert.True(Active(p, "Scroll/QuestsContent"));
		Assert.False(Active(p, "Quests/DailyQuest"));
		GameObject quest = p.Find("Scroll/QuestsContent").transform.GetChild(0).gameObject;
		Assert.Equal("1 / 1", quest.GetComponent<QuestsItem>().txtNumber.text);
		// Claiming pays the reward when the popup closes (500 to 700 coins) and moves the quest to
		// rank 1.
		p.Tap(quest.GetComponentInChildren<AdvancedButton>().gameObject);
		p.Wait(1f);
		p.Tap("PopupGift/btn_Close");
		Assert.Equal(700, Data.I.pref_coins.val);
		Assert.Equal(1, Data.I.pref_quests_rang[0]);
		p.Step();
		Assert.False(p.Get<Image>("Pastilles/pastille_quests").enabled);
		// The next rank's progress counts from the previous goal, so a count of 1 shows 0 and a
		// count of 3 shows 2 of 2, which lights the badge again.
		Assert.Equal("0 / 2", quest.GetComponent<QuestsItem>().txtNumber.text);
		Data.I.pref_quests_CountLevelUpCard.val = 3;
		p.Step();
		Assert.Equal("2 / 2", quest.GetComponent<QuestsItem>().txtNumber.text);
		Assert.True(p.Get<Image>("Pastilles/pastille_quests").enabled);
	}

	[Fact]
	public void DailyGift_ClaimedOnceADay() {
		var p = Start(Veteran);
		Assert.True(p.Get<Image>("Pastilles/pastille_DailyGift").enabled);
		p.Slide("BotSlider/slider", 0f);
		Assert.True(Active(p, "DailyGift/Gift1/current"));
		p.Tap("DailyGift/btn_Claim");
		p.Wait(1f);
		p.Tap("PopupGift/btn_Close");
		// Day one's gift adds 100 coins to the 500, and pref_last_pick holds the 0-based index of
		// the claimed gift.
		Assert.Equal(600, Data.I.pref_coins.val);
		Assert.Equal(0, Data.I.pref_last_pick.val);
		Assert.True(Active(p, "DailyGift/Gift1/claimed"));
		Assert.True(Active(p, "DailyGift/Gift2/future"));
		Assert.False(Active(p, "DailyGift/btn_Claim"));
		Assert.True(Active(p, "DailyGift/NoClaim"));
		Assert.False(p.Get<Image>("Pastilles/pastille_DailyGift").enabled);

		var dg = p.Get<DailyGifts>("Strip/DailyGift");
		dg.startDate = dg.startDate.AddDays(-1); // a day later the app comes back to the page
		// Moving the start date back one day changes nothing on a plain frame step. The foreground
		// command makes Gift2 current and shows Claim again.
		p.Step();
		Assert.False(Active(p, "DailyGift/btn_Claim"));
		p.Run("foreground", TextWriter.Null);
		Assert.True(Active(p, "DailyGift/Gift2/current"));
		Assert.True(Active(p, "DailyGift/btn_Claim"));
	}

	[Fact]
	public void DailyGift_AfterAMissedDay_StartsOverFromDayOne() {
		var p = Start(Veteran);
		var dg = p.Get<DailyGifts>("Strip/DailyGift");
		Data.I.pref_last_pick.val = 3;
		Data.I.pref_last_day.val = dg.Today - 1;
		p.Slide("BotSlider/slider", 0f);
		// Gift4 was claimed yesterday, so Gift5 is today's gift.
		Assert.True(Active(p, "DailyGift/Gift5/current"));
		p.Slide("BotSlider/slider", 0.5f);
		// With two days since the last claim, reopening the page sets pref_last_pick back to -1
		// and Gift1 becomes current.
		Data.I.pref_last_day.val = dg.Today - 2;
		p.Slide("BotSlider/slider", 0f);
		Assert.Equal(-1, Data.I.pref_last_pick.val);
		Assert.True(Active(p, "DailyGift/Gift1/current"));

		// the ninth and last gift, claimed today: the board starts over the next day
		Data.I.pref_last_pick.val = 8;
		Data.I.pref_last_day.val = dg.Today;
		p.Slide("BotSlider/slider", 0.5f);
		p.Slide("BotSlider/slider", 0f);
		// Claiming the last gift today keeps pref_last_pick at 8. From the next day the board
		// shows Gift1 as current again.
		Assert.Equal(8, Data.I.pref_last_pick.val);
		Data.I.pref_last_day.val = dg.Today - 1;
		p.Slide("BotSlider/slider", 0.5f);
		p.Slide("BotSlider/slider", 0f);
		Assert.True(Active(p, "DailyGift/Gift1/current"));
	}

	[Fact]
	public void RewardPopup_GivesANewCard_AndConvertsADuplicate() {
		var p = Start();
		// A new ship card shows the new-item mark. The first close leaves the popup open, and only
		// after the 2-second wait does the second close dismiss it.
		MainMenu.I.giftsParam.DisplayAndGive(RouletteShop.ItemType.Ship, 4, 1);
		p.Step();
		Assert.Equal(Data.GetCardName(Data.WeaponType.Ship, 4), Text(p, "PopupGift/txt_giftName"));
		Assert.True(Active(p, "PopupGift/newItem"));
		p.Tap("PopupGift/btn_Close");
		Assert.True(Active(p, "MainMenu/PopupGift"));
		p.Wait(2f);
		p.Tap("PopupGift/btn_Close");
		Assert.False(Active(p, "MainMenu/PopupGift"));
		// The ship becomes owned at tier 0 with a single card.
		Assert.Equal(0, Data.I.pref_tiersShip[4]);
		Assert.Equal(1, Data.I.pref_nbShip[4]);

		MainMenu.I.giftsParam.DisplayAndGive(RouletteShop.ItemType.Avatar, 0, 1);
		p.Wait(1f);
		// Avatar 0 is already owned, so the popup offers 500 coins instead, and they are paid only
		// when it closes, taking 500 coins to 1000.
		Assert.True(Active(p, "PopupGift/convertHolder"));
		Assert.Contains("500", Text(p, "PopupGift/convertHolder/txt_convert"));
		Assert.Equal(500, Data.I.pref_coins.val);
		p.Tap("PopupGift/btn_Close");
		Assert.Equal(1000, Data.I.pref_coins.val);
	}
}
